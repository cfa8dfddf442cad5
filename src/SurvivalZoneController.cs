using UnityEngine;

/// <summary>
/// Survival zone: every night brings another wave of the day's monsters. Offline the run is saved,
/// so the game resumes in it, and the save goes when the run ends (death or leaving).
/// </summary>
public class SurvivalZoneController : Zone
{
    // One unit list per day; past the last day the last list stays.
    public SurvivalMonsterAssetList monsters;

    void Start()
    {
        GameController.instance.time.onNight += new TimeController.OnNight(NightWave);
    }

    void Update()
    {
        PlayerController player = GameController.instance.player;
        if (!movingPlayer && player != null && !player.dead && GameController.instance.map.CurrentZone == this)
        {
            player.ValidateSurvivalZonePlayer();
        }
    }

    public override void Init(bool teleport)
    {
        base.Init(teleport);
        if (PhotonNetwork.offlineMode)
        {
            GameController.instance.SaveZone(zoneAsset.zoneId);
        }
    }

    protected override void GenerateEnemyList()
    {
        if (monsters != null && monsters.dayMonsters.Length > 0)
        {
            int day = Mathf.Clamp(GameController.instance.time.day - 1, 0, monsters.dayMonsters.Length - 1);
            enemyList = monsters.dayMonsters[day];
        }
        else
        {
            base.GenerateEnemyList();
        }
    }

    void NightWave()
    {
        if (PhotonNetwork.isMasterClient && Occupied && enemyPoints.Length > 0)
        {
            GenerateEnemyList();
            for (int i = 0; i < enemyCount; i++)
            {
                Vector3 pos = enemyPoints[Random.Range(0, enemyPoints.Length)].localPosition;
                AddEnemy(pos.x, pos.y);
            }
        }
    }

    public override void Reset()
    {
        base.Reset();
        if (PhotonNetwork.offlineMode)
        {
            DeleteSurvivalSave();
        }
    }

    public void DeleteSurvivalSave()
    {
        GameController.instance.DeleteZoneSave();
    }
}
