/*
 * Flies at a constant maxSpeed toward its target, re-aiming each frame until the stored heading is
 * within disactivationDistance; after that it keeps that heading and flies straight, up axis
 * pointing along it.
 */
using UnityEngine;

public class Misille : MonoBehaviour
{
    public GameObject m_target;

    private Vector3 towardTarget = Vector3.zero;

    public float maxSpeed = 15f;
    public float disactivationDistance = 4f;
    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
        if(towardTarget == Vector3.zero || towardTarget.magnitude > disactivationDistance)
        {
            towardTarget = m_target.transform.position - gameObject.transform.position;
        }

        gameObject.transform.position += towardTarget.normalized * maxSpeed * Time.deltaTime;
        gameObject.transform.up = towardTarget.normalized;
    }
}
