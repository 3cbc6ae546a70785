/*
 * Moves its object upward at speedToMoveY units per second and destroys it after timerForDestroy
 * seconds; instance points at whichever copy started last.
 */
using UnityEngine;

public class FloatingText : MonoBehaviour
{
    public static FloatingText instance;

    public float timerForDestroy = 1f;
    public float speedToMoveY = 60f;

    // Use this for initialization
    void Start()
    {
        instance = this;
    }

    // Update is called once per frame
    void Update()
    {
        timerForDestroy -= Time.deltaTime;

        gameObject.transform.position += new Vector3(0, speedToMoveY * Time.deltaTime, 0);

        if (timerForDestroy <= 0)
        {
            Destroy(gameObject);
        }
    }
}
