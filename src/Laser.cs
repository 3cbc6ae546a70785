/*
 * Shows a beam child that matches the laser's color. While the camera is within a vertical range,
 * it raycasts along its right axis and stretches the beam to the first hit.
 */
using UnityEngine;

public class Laser : MonoBehaviour
{
    public ObjectColor color;

    public GameObject m_Laser;

    public float m_OffsetToActivate = 10f;
    
    float posCam = 0f;
    float posActive = 0f;
    float posDeactive = 0f;

    /// <summary>
    /// Unity also calls this in the editor when values change. It does nothing without a controller
    /// instance, and only Rose and Bleu switch the children.
    /// </summary>
    void OnValidate()
    {
        GameControler g = GameControler.instance;
        if (g != null)
        {
            g.SetColor(color, gameObject);

            if (color == ObjectColor.Rose)
            {
                transform.Find("Blue").gameObject.active = false;
                transform.Find("Rose").gameObject.active = true;
            }

            if (color == ObjectColor.Bleu)
            {
                transform.Find("Blue").gameObject.active = true;
                transform.Find("Rose").gameObject.active = false;
            }
        }
    }

	// Use this for initialization
	void Start () {
        GameControler g = GameControler.instance;
        if (g != null)
        {
            g.SetColor(color, gameObject);

            if (color == ObjectColor.Rose)
            {
                transform.Find("Blue").gameObject.active = false;
                transform.Find("Rose").gameObject.active = true;
            }

            if (color == ObjectColor.Bleu)
            {
                transform.Find("Blue").gameObject.active = true;
                transform.Find("Rose").gameObject.active = false;
            }
        }

    }

    void FixedUpdate()
    {
        posCam = Camera.main.transform.position.y;
        posActive = transform.position.y + m_OffsetToActivate;
        posDeactive = transform.position.y - m_OffsetToActivate;

        // Both bounds are exclusive: with offset 10 and the laser at y 0, the camera must be
        // strictly between -10 and 10.
        if (posCam < posActive && posCam > posDeactive)
        {
            FireLaser();
        }
    }

    private void FireLaser()
    {
        RaycastHit hit;
        if (Physics.Raycast(transform.position, transform.right, out hit, 100))
        {
            GameObject beam;
            if (color == ObjectColor.Bleu)
            {
                 beam = transform.Find("Blue").gameObject;
            }
            else
            {
                 // Any color other than Bleu stretches the Rose child.
                 beam = transform.Find("Rose").gameObject;
            }
                Vector3 scale = beam.transform.localScale;
            // Each unit of y scale covers 50 units of distance, so a hit at 25 gives 0.5. With no
            // hit within 100 units, the previous scale stays.
            scale.y = hit.distance / 50f;
            beam.transform.localScale = scale;
        }
    }
}
