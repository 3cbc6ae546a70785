/*
 * Scrolls the camera down each frame at the shared fall speed plus the controller's extra speed,
 * and drags the center and side marker objects vertically so they stay level with the camera.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    public GameObject m_PlayerOne;
    public GameObject m_PlayerTwo;
    public GameObject m_Center;
    public GameObject m_Left;
    public GameObject m_Right;

    public Vector3 m_CameraOffset;

    private Vector3 m_TargetPosition;

    public float m_BaseFallSpeed = 5.0f;

    // Use this for initialization
    void Start ()
    {   
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Only y is copied, so each marker keeps its own x and z while following the camera down.
        m_Right.transform.position = new Vector3(m_Right.transform.position.x, gameObject.transform.position.y, m_Right.transform.position.z);
        m_Left.transform.position = new Vector3(m_Left.transform.position.x, gameObject.transform.position.y, m_Left.transform.position.z);
        m_Center.transform.position = new Vector3(m_Center.transform.position.x, gameObject.transform.position.y, m_Center.transform.position.z);

        // Speed is per second: with the default base of 5 and no extra speed, the camera drops 5
        // units each second.
        Vector3 fallStep = new Vector3(0, -1 * (m_BaseFallSpeed + GameControler.instance.GetExtraSpeed()), 0);
        m_TargetPosition = gameObject.transform.position + fallStep;

        Vector3 towardTarget = m_TargetPosition - gameObject.transform.position;
        // The difference is exactly fallStep, so this simply moves by fallStep times deltaTime.
        gameObject.transform.position += towardTarget * Time.deltaTime;
    }
}
