/*
 * Runs a fixed pool of MyParticle children and recycles them in ring order on a random spawn
 * interval. Start instantiates every particle from the prefab under this transform, inactive.
 * Update then relaunches the next particle in the ring whenever the interval elapses, overwriting
 * it even if it is still alive.
 */
using UnityEngine;

public class MyParticleSystem : MonoBehaviour
{
    public GameObject pPrefab;
    MyParticle[] mParticles;
    public int eNumberOfParticles = 20;        
    public float eMinLifeTime = 1.0f;
    public float eMaxLifeTime = 2.0f;
    public float eInitialMinSize = 0.1f;
    public float eInitialMaxSize = 1.0f;
    public float eInitialMinSpeed = 0.5f;
    public float eInitialMaxSpeed = 1.0f;
    public float eFinalMinSize = 1.0f;
    public float eFinalMaxSize = 10.0f;
    public float eFinalMinSpeed = 0.5f;
    public float eFinalMaxSpeed = 1.0f;
    public float eSpawnEachMin_ms = 10.0f;
    public float eSpawnEachMax_ms = 100.0f;
    float timer;
    float timeNextSpawn;
    /// <summary>
    /// Starts at -1 so the first increment lands on index 0.
    /// </summary>
    public int mCurrentParticle = -1;

    // Use this for initialization
    void Start()
    {
        mParticles = new MyParticle[eNumberOfParticles];
        for (int i = 0; i < eNumberOfParticles; i++)
        {
            // Random.Range with int arguments gives a whole-degree Z rotation from 0 to 359.
            mParticles[i] = (Instantiate(pPrefab, transform.position, Quaternion.Euler(new Vector3(0, 0, UnityEngine.Random.Range(0, 360))), transform) as GameObject).AddComponent<MyParticle>();
            mParticles[i].gameObject.SetActive(false);
        }

        // The limits are milliseconds, so 10 to 100 becomes 0.01 to 0.1 seconds.
        timeNextSpawn = UnityEngine.Random.Range(eSpawnEachMin_ms, eSpawnEachMax_ms) / 1000.0f;
        // Starting timer at the interval makes the first Update spawn at once.
        timer = timeNextSpawn;
    }

    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;
        if (timer >= timeNextSpawn)
        {
            mCurrentParticle++;             
            if (mCurrentParticle >= mParticles.Length)
            {
                mCurrentParticle = 0;
            }                       

            // Directions lie in the XY plane. Speeds scale with lossyScale.magnitude, so a larger
            // emitter throws particles faster.
            Vector3 direction = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360)) * Vector3.right;
            mParticles[mCurrentParticle].Set(UnityEngine.Random.Range(eMinLifeTime, eMaxLifeTime), UnityEngine.Random.Range(eInitialMinSize, eInitialMaxSize), UnityEngine.Random.Range(eFinalMinSize, eFinalMaxSize), direction * UnityEngine.Random.Range(eInitialMinSpeed, eInitialMaxSpeed) * transform.lossyScale.magnitude, direction * UnityEngine.Random.Range(eFinalMinSpeed, eFinalMaxSpeed) * transform.lossyScale.magnitude);

            // At most one particle spawns per frame, and leftover time carries into the next
            // interval.
            timer -= timeNextSpawn;
            timeNextSpawn = UnityEngine.Random.Range(eSpawnEachMin_ms, eSpawnEachMax_ms) / 1000.0f;
        }
    }
}
