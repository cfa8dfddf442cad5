/*
 * Shows seasonal town decorations chosen by the month of the local clock: August to October for
 * midAutumn, December for xmas, February for cny. Awake collects the particle systems of the
 * current season's object, plus the animators for xmas, and stops them; Start hides all three
 * objects and subscribes to town and day/night events. Entering town activates the season's
 * object, with particles playing only at night, and leaving town hides everything. While the
 * object is active, the day and night events stop or start its effects. The month ranges do not
 * overlap, so at most one season is in effect at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using MovementEffects;

public class EventController : MonoBehaviour
{
    [SerializeField]
    private GameObject midAutumn;
    [SerializeField]
    private GameObject xmas;
    [SerializeField]
    private GameObject cny;

    [SerializeField]
    private ParticleSystem[] particles;
    /// <summary>
    /// Filled only in the xmas branch of Awake and read only in xmas branches.
    /// </summary>
    private Animator[] anims;

    private bool Xmas
    {
        get
        {
            // Each season property reads DateTime.Now in local time on every access.
            return DateTime.Now.Month == 12;
        }
    }

    private bool MidAutumn
    {
        get
        {
            return DateTime.Now.Month == 8 || DateTime.Now.Month == 9 
                || DateTime.Now.Month == 10;
        }
    }

    private bool CNY
    {
        get
        {
            return DateTime.Now.Month == 2;
        }
    }

    private void Awake()
    {
        if (MidAutumn)
        {
            // The serialized particles array is replaced by the season object's children; when no
            // season is in effect, it keeps its Inspector value.
            particles = midAutumn.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].Stop();
            }
        }
        else if (Xmas)
        {
            particles = xmas.GetComponentsInChildren<ParticleSystem>();
            anims = xmas.GetComponentsInChildren<Animator>();
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].Stop();
            }
            for (int i = 0; i < anims.Length; i++)
            {
                // The xmas lights start in their off state through the xmasoff trigger.
                anims[i].SetTrigger(Definitions.xmasoff);
            }
        }
        else if (CNY)
        {
            particles = cny.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].Stop();
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        midAutumn.SetActive(false);
        xmas.SetActive(false);
        cny.SetActive(false);
        // The handlers subscribed here rely on the particle and animator arrays that Awake filled
        // for the season.
        GameController.instance.suvivalWeather.onInTown += new SurvivalWeather.OnInTown(GameController_instance_suvivalWeather_onInTown);
        GameController.instance.suvivalWeather.onOutTown += new SurvivalWeather.OnOutTown(GameController_instance_suvivalWeather_onOutTown);
        GameController.instance.time.onNight += new TimeController.OnNight(GameController_instance_time_onNight);
        GameController.instance.time.onDay += new TimeController.OnDay(GameController_instance_time_onDay);
    }

    private void GameController_instance_time_onDay()
    {
        if (MidAutumn)
        {
            // The object is active only between onInTown and onOutTown, so outside town the day
            // event changes nothing.
            if (midAutumn.activeInHierarchy)
            {
                for (int i = 0; i < particles.Length; i++)
                {
                    particles[i].Stop();
                }
            }
        }
        else if (Xmas)
        {
            if (xmas.activeInHierarchy)
            {
                for (int i = 0; i < particles.Length; i++)
                {
                    particles[i].Stop();
                }
                for (int i = 0; i < anims.Length; i++)
                {
                    anims[i].SetTrigger(Definitions.xmasoff);
                }
            }
        }
        else if (CNY)
        {
            if (cny.activeInHierarchy)
            {
                for (int i = 0; i < particles.Length; i++)
                {
                    particles[i].Stop();
                }
            }
        }
    }

    private void GameController_instance_time_onNight()
    {
        if (MidAutumn)
        {
            if (midAutumn.activeInHierarchy)
            {
                for (int i = 0; i < particles.Length; i++)
                {
                    particles[i].Play();
                }
            }
        }
        else if (Xmas)
        {
            if (xmas.activeInHierarchy)
            {
                for (int i = 0; i < particles.Length; i++)
                {
                    particles[i].Play();
                }
                // The particles start at once, while the lights blink in turn through the
                // coroutine.
                Timing.RunCoroutine(_XmasLightsOn());
            }
        }
        else if (CNY)
        {
            if (cny.activeInHierarchy)
            {
                for (int i = 0; i < particles.Length; i++)
                {
                    particles[i].Play();
                }
            }
        }
    }

    /// <summary>
    /// Waits 0.1 s before each animator's blink trigger, so the lights come on in sequence: with 10
    /// animators, the last blinks 1 s after the call. It runs through Timing from MovementEffects,
    /// not as a Unity coroutine.
    /// </summary>
    IEnumerator<float> _XmasLightsOn()
    {
        for (int i = 0; i < anims.Length; i++)
        {
            yield return Timing.WaitForSeconds(0.1f);
            anims[i].SetTrigger(Definitions.xmasblink);
        }
    }

    private void GameController_instance_suvivalWeather_onOutTown()
    {
        midAutumn.SetActive(false);
        xmas.SetActive(false);
        cny.SetActive(false);
    }

    private void GameController_instance_suvivalWeather_onInTown()
    {
        if (MidAutumn)
        {
            midAutumn.SetActive(true);
            // On entering town, the current time decides whether the particles play (night) or
            // stay stopped (day), because the night event may have fired while outside town.
            bool day = GameController.instance.time.dayTime;
            for (int i = 0; i < particles.Length; i++)
            {
                if (day)
                {
                    particles[i].Stop();
                }
                else
                {
                    particles[i].Play();
                }
            }
        }
        else
        {
            midAutumn.SetActive(false);
        }

        if (Xmas)
        {
            xmas.SetActive(true);
            bool day = GameController.instance.time.dayTime;
            for (int i = 0; i < particles.Length; i++)
            {
                if (day)
                {
                    particles[i].Stop();
                }
                else
                {
                    particles[i].Play();
                }
            }
            // By day the lights are switched off, and at night they blink on, matching the onDay
            // and onNight handlers.
            if (day)
            {
                for (int i = 0; i < anims.Length; i++)
                {  
                    anims[i].SetTrigger(Definitions.xmasoff);              
                }
            }
            else
            {
                Timing.RunCoroutine(_XmasLightsOn());
            }
        }
        else
        {
            xmas.SetActive(false);
        }

        if (CNY)
        {
            cny.SetActive(true);
            bool day = GameController.instance.time.dayTime;
            for (int i = 0; i < particles.Length; i++)
            {
                if (day)
                {
                    particles[i].Stop();
                }
                else
                {
                    particles[i].Play();
                }
            }
        }
        else
        {
            cny.SetActive(false);
        }
    }
}
