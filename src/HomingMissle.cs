using UnityEngine;

/// <summary>
/// A turret's missile: it steers first toward target (a launch offset), then toward mainTarget,
/// never faster than maxSpeed per physics step, and explodes when its fuel (seconds) runs out. The
/// master's copy damages the first enemy it reaches.
/// </summary>
public class HomingMissle : Photon.MonoBehaviour
{
    public ItemAsset itemAsset;
    public GameObject target;
    public GameObject mainTarget;
    public float kProportionalConst;
    public float maxSpeed;
    public float initialTargetChangeTimer;
    public bool isTrackingInitialTarget;
    public float fuelAmount;

    Transform myTransform;
    Vector3 velocity;
    float trackedTime;
    bool exploded;

    void Awake()
    {
        myTransform = transform;
    }

    void OnEnable()
    {
        velocity = Vector3.zero;
        trackedTime = 0f;
        exploded = false;
    }

    void Update()
    {
        if (exploded)
        {
            return;
        }
        fuelAmount -= Time.deltaTime;
        if (fuelAmount <= 0f)
        {
            Explode();
            return;
        }

        if (isTrackingInitialTarget)
        {
            trackedTime += Time.deltaTime;
            if (trackedTime >= initialTargetChangeTimer || target == null)
            {
                isTrackingInitialTarget = false;
            }
        }
        GameObject goal = isTrackingInitialTarget ? target : mainTarget;

        // Each step turns the velocity part of the way (kProportionalConst) toward the goal; with
        // the goal gone it keeps its course.
        if (goal != null && goal.activeInHierarchy)
        {
            Vector3 toGoal = goal.transform.position - myTransform.position;
            toGoal.z = 0f;
            velocity += (toGoal.normalized * maxSpeed - velocity) * kProportionalConst;
            if (velocity.magnitude > maxSpeed)
            {
                velocity = velocity.normalized * maxSpeed;
            }
        }
        myTransform.position += velocity * (Time.deltaTime / Time.fixedDeltaTime);
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (exploded || col.gameObject.layer != Definitions.kEnemyLayer)
        {
            return;
        }
        Unit unit = col.GetComponent<Unit>();
        if (unit != null && unit.alive)
        {
            if (PhotonNetwork.isMasterClient)
            {
                unit.TakeDamage(itemAsset.Damage, itemAsset.knockbackMultiplier);
            }
            Explode();
        }
    }

    void Explode()
    {
        exploded = true;
        if ((int)itemAsset.deathEffect > 10000)
        {
            GameObject eff = FastPoolManager.GetPool((int)itemAsset.deathEffect).FastInstantiate();
            eff.transform.position = myTransform.position;
        }

        if (PhotonNetwork.offlineMode)
        {
            FastPoolManager.GetPool(itemAsset.id, itemAsset.prefab).FastDestroy(gameObject);
        }
        else if (photonView.isMine)
        {
            PhotonNetwork.Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
