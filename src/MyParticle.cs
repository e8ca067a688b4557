/*
 * Moves and scales one pooled particle over its lifetime, then deactivates it until Set reuses it.
 */
using UnityEngine;

public class MyParticle : MonoBehaviour
{
    float timer = 0;
    float lifetime = 1;
    float initialScale;
    float finalScale;
    Vector3 directionAndInitialSpeed;
    Vector3 directionAndFinalSpeed;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Once timer passes lifetime it stops advancing, so Update idles until Set resets it.
        if (timer < lifetime)
        {
            timer += Time.deltaTime;
            if (timer > lifetime)
            {
                gameObject.SetActive(false);                
            }
            else
            {
                // Velocity and scale both interpolate by the elapsed fraction. With lifetime 2 and
                // timer 0.5, both are a quarter of the way from initial to final.
                transform.position += Vector3.Lerp(directionAndInitialSpeed, directionAndFinalSpeed, timer / lifetime) * Time.deltaTime;
                transform.localScale = Vector3.one * Mathf.Lerp(initialScale, finalScale, timer / lifetime);
            }
        }
    }

    public void Set(float lifeTime, float initialScale, float finalScale, Vector3 directionAndInitialSpeed, Vector3 directionAndFinalSpeed)
    {
        timer = 0;
        this.lifetime = lifeTime;
        this.initialScale = initialScale;
        this.finalScale = finalScale;
        this.directionAndInitialSpeed = directionAndInitialSpeed;
        this.directionAndFinalSpeed = directionAndFinalSpeed;
        // Restarts at the parent's origin at initial size and makes the particle visible.
        transform.localPosition = Vector3.zero;
        transform.localScale = new Vector3(initialScale, initialScale, initialScale);
        gameObject.SetActive(true);
    }
}
