// Stand-in for plug-in namespaces the scripts import but take nothing from (SoftwareMonkey, RPG Map Editor, Easy Save 2 types, Smart Localization).
namespace SoftwareMonkey { }
namespace CreativeSpore.RpgMapEditor { }
namespace ES2Types { }
namespace SmartLocalization { }
