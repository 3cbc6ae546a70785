/*
 * Launches colored homing missiles at a fixed interval while the camera is within a vertical
 * range. Each missile is spawned under the launcher, aimed at m_Targer and tinted through its
 * Colectable.
 */
using UnityEngine;

public class MisileLauncher : MonoBehaviour {
    public ObjectColor color;

    public GameObject m_Misille;
    public AudioSource missilLauch;
    public GameObject m_Targer;

    public float m_FireRate = 4;
    public float m_OffsetToActivate = 10f;
    /// <summary>
    /// Starts at zero and is reset to zero when out of range, so a missile fires on the first frame
    /// back in range.
    /// </summary>
    float m_TillNextShot = 0;

    float posCam = 0f;
    float posActive = 0f;
    float posDeactive = 0f;

    void OnValidate()
    {
        GameControler g = GameControler.instance;
        if (g != null)
        {
            g.SetColor(color, gameObject);
        }
    }

    // Use this for initialization
    void Start () {
        GameControler g = GameControler.instance;
        if (g != null)
        {
            g.SetColor(color, gameObject);
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        posCam = Camera.main.transform.position.y;
        posActive = transform.position.y + m_OffsetToActivate;
        posDeactive = transform.position.y - m_OffsetToActivate;

        if (posCam < posActive && posCam > posDeactive)
        {
            m_TillNextShot -= Time.deltaTime;
            if (m_TillNextShot <= 0)
            {
                FireMisile();
            }
        }
        else
        {
            m_TillNextShot = 0;
        }
    }

    private void FireMisile()
    {
        // The prefab must carry Misille and Colectable components. Passing color through
        // UpdateColor means a Gray launcher leaves the prefab's own color in place.
        m_TillNextShot = m_FireRate;
        GameObject misile = Instantiate(m_Misille, gameObject.transform);

        missilLauch.Play();

        Misille mis = misile.GetComponent<Misille>();
        mis.m_target = m_Targer;
        misile.GetComponent<Colectable>().UpdateColor(color);

        // Only Rose and Bleu switch the effect children; other colors keep the prefab's setup.
        if (color == ObjectColor.Rose)
        {
            misile.transform.Find("Pink_Projectile_FX").gameObject.active = true;
            misile.transform.Find("Blue_Projectile_FX").gameObject.active = false;
        }

        if (color == ObjectColor.Bleu)
        {
            misile.transform.Find("Blue_Projectile_FX").gameObject.active = true;
            misile.transform.Find("Pink_Projectile_FX").gameObject.active = false;
        }

    }
}
