/*
 * Shuttles its object back and forth between source and destination at maxSpeed units per second,
 * along normalized directions.
 */
using UnityEngine;

public class Moving : MonoBehaviour
{
    public GameObject source;
    public GameObject destination;

    public float maxSpeed = 4f;
    bool m_TowardSource = true;


    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
        if(m_TowardSource)
        {
            Vector3 towardTarget = source.transform.position - gameObject.transform.position;
            gameObject.transform.position += towardTarget.normalized * maxSpeed * Time.deltaTime;

            // Distance is measured before the step, and the object turns around within maxSpeed/2;
            // with the default 4 it reverses within 2 units of the end point.
            if (towardTarget.magnitude <= maxSpeed / 2)
            {
                m_TowardSource = false;
            }
        }
        else
        {
            Vector3 towardTarget = destination.transform.position - gameObject.transform.position;
            gameObject.transform.position += towardTarget.normalized * maxSpeed * Time.deltaTime;

            if (towardTarget.magnitude <= maxSpeed / 2)
            {
                m_TowardSource = true;
            }
        }
    }
}
