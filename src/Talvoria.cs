// The studio's own namespace; PlayerController imports it and takes nothing from it.
namespace Talvoria
{
}
