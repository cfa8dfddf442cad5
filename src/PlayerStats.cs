using System;
using System.Collections.Generic;

/// <summary>
/// The player's HP, MP and stamina and the statuses on him. Each maximum is the race's base plus
/// the extras of every equipment slot; changing an extra never lets a current value pass its
/// maximum.
/// </summary>
public class PlayerStats
{
    private static readonly int slotCount = Enum.GetValues(typeof(EquipSlot)).Length;

    public int currentStamina;

    public ItemProperty ring1;
    public ItemProperty ring2;

    private int baseHP, baseMP, baseStamina;
    private int hp, mp;

    private int[] extraHP = new int[slotCount];
    private int[] extraMP = new int[slotCount];
    private int[] extraStamina = new int[slotCount];
    private int[] extraDamage = new int[slotCount];
    private int[] extraMDamage = new int[slotCount];
    private int[] extraDefense = new int[slotCount];

    private HashSet<UnitStatus> statuses = new HashSet<UnitStatus>();

    /// <summary>
    /// Takes the race's base stats and fills HP, MP and stamina.
    /// </summary>
    public void StatsFromBase(CharacterRaceAsset race)
    {
        baseHP = race.baseHP;
        baseMP = race.baseMP;
        baseStamina = race.baseStamina;

        hp = MaxHP;
        mp = MaxMP;
        currentStamina = MaxStamina;
    }

    #region Pools
    public int MaxHP
    {
        get { return baseHP + Sum(extraHP); }
    }

    public int MaxMP
    {
        get { return baseMP + Sum(extraMP); }
    }

    public int MaxStamina
    {
        get { return baseStamina + Sum(extraStamina); }
    }

    public int currentHP
    {
        get { return hp; }
    }

    public int currentMP
    {
        get { return mp; }
    }

    public bool Alive
    {
        get { return hp > 0; }
    }

    public bool CanRegenHP
    {
        get { return Alive && hp < MaxHP; }
    }

    public bool CanRegenMP
    {
        get { return Alive && mp < MaxMP; }
    }

    /// <summary>
    /// Returns whether the player is still alive.
    /// </summary>
    public bool TakeDamage(int damage)
    {
        hp = Math.Max(0, hp - damage);
        return Alive;
    }

    // The Add methods return true when the value changed, so a full pool reports false.
    public bool AddHP(int value)
    {
        int old = hp;
        hp = Math.Clamp(hp + value, 0, MaxHP);
        return hp != old;
    }

    public bool AddMP(int value)
    {
        int old = mp;
        mp = Math.Clamp(mp + value, 0, MaxMP);
        return mp != old;
    }

    public bool AddStamina(int value)
    {
        int old = currentStamina;
        currentStamina = Math.Clamp(currentStamina + value, 0, MaxStamina);
        return currentStamina != old;
    }

    /// <summary>
    /// Spends mana; false, and nothing spent, when there is not enough.
    /// </summary>
    public bool UseMp(int value)
    {
        if (mp < value)
        {
            return false;
        }
        mp -= value;
        return true;
    }
    #endregion

    #region Equipment extras
    public void ExtraHP(EquipSlot slot, int value)
    {
        extraHP[(int)slot] = value;
        hp = Math.Min(hp, MaxHP);
    }

    public void ExtraMP(EquipSlot slot, int value)
    {
        extraMP[(int)slot] = value;
        mp = Math.Min(mp, MaxMP);
    }

    public void ExtraStamina(EquipSlot slot, int value)
    {
        extraStamina[(int)slot] = value;
        currentStamina = Math.Min(currentStamina, MaxStamina);
    }

    public void ExtraDamage(EquipSlot slot, int value)
    {
        extraDamage[(int)slot] = value;
    }

    public void ExtraMDamage(EquipSlot slot, int value)
    {
        extraMDamage[(int)slot] = value;
    }

    public void ExtraDefense(EquipSlot slot, int value)
    {
        extraDefense[(int)slot] = value;
    }

    public int ExtraDamageValue
    {
        get { return Sum(extraDamage); }
    }

    public int ExtraMDamageValue
    {
        get { return Sum(extraMDamage); }
    }

    public int ExtraDefenseValue
    {
        get { return Sum(extraDefense); }
    }

    private static int Sum(int[] values)
    {
        int total = 0;
        for (int i = 0; i < values.Length; i++)
        {
            total += values[i];
        }
        return total;
    }
    #endregion

    #region Status
    public void AddStatus(UnitStatus status)
    {
        statuses.Add(status);
    }

    public bool HasStatus(UnitStatus status)
    {
        return statuses.Contains(status);
    }

    public void RemoveStatus(UnitStatus status)
    {
        statuses.Remove(status);
    }

    public void ClearStatus()
    {
        statuses.Clear();
    }
    #endregion
}
