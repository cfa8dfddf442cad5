using UnityEngine;

/// <summary>
/// Day and night cycle while a game is played: day, sunset, dusk, then night; a new day (and the
/// day count) starts when the night ends.
/// </summary>
public class TimeController : MonoBehaviour
{
    public delegate void OnDay();
    public delegate void OnNight();

    public event OnDay onDay;
    public event OnNight onNight;

    // Seconds of a whole day and night.
    public float dayLength = 480f;

    public bool dayTime = true;

    public int day = 1;

    float clock;
    int phase;

    // Share of the day at which sunset, dusk and night begin.
    static readonly float[] phaseStart = { 0f, 0.5f, 0.6f, 0.7f };

    public float Clock
    {
        get { return clock; }
    }

    void Update()
    {
        if (!GameController.instance.Playing)
        {
            return;
        }
        clock += Time.deltaTime;
        if (clock >= dayLength)
        {
            clock -= dayLength;
            day++;
        }
        SetPhase(PhaseAt(clock));
    }

    int PhaseAt(float t)
    {
        int p = 0;
        while (p < 3 && t >= phaseStart[p + 1] * dayLength)
        {
            p++;
        }
        return p;
    }

    void SetPhase(int p)
    {
        if (p == phase)
        {
            return;
        }
        phase = p;
        GameController gc = GameController.instance;
        switch (p)
        {
            case 0:
                dayTime = true;
                gc.background.Day();
                if (onDay != null) onDay();
                break;
            case 1:
                gc.background.SunSet();
                break;
            case 2:
                gc.background.Dusk();
                break;
            default:
                dayTime = false;
                gc.background.Night();
                if (onNight != null) onNight();
                break;
        }
        if ((p == 0 || p == 3) && gc.map.myCurrentZone == -1)
        {
            gc.sound.PlayTownMusic();
        }
    }

    /// <summary>
    /// Takes the master client's time (ServerController.GetTime).
    /// </summary>
    public void SetTime(float clock, int day)
    {
        this.clock = clock;
        this.day = day;
        SetPhase(PhaseAt(clock));
    }

    public void Reset()
    {
        clock = 0f;
        phase = 0;
        day = 1;
        dayTime = true;
    }
}
