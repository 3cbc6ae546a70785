/*
 * Drives one player's piece. It falls with the shared speed, moves sideways and briefly up or down
 * from input, dashes on a meter that drains and recharges, and swaps colors with the other player
 * when both request it. Input is gathered in OnGUI once per frame, and Update turns it into a
 * target position that the object eases toward. Collectables ask it whether a color collision
 * counts, and a Finish trigger can stop its movement.
 */
using UnityEngine;

public class Falling : MonoBehaviour
{
    public ObjectColor color;
    Vector3 m_TargetPosition;

    public GameObject m_OtherPlayer;
    public GameObject m_Center;

    public GameObject m_Left;
    public GameObject m_Right;

    public AudioSource swapSFX;
    public AudioSource askToSwap;

    public float m_BaseFallSpeed = 3f;
    public float m_MoveSpeed = 1f;
    public float m_CooldownSwap = 1f;

    public float m_DashSpeed = 3f;
    public float m_VerticalOffset = 5f;
    float m_CurrentVerticalOffset = 0;
    bool m_VerticalBusted = false;

    public float m_CooldownDash = 1.0f;
    public bool m_IsLeft = false;

    public bool m_HadJustSwaped = false;
    public float trigger = 0;
    public bool m_IsPlayerOne = true;

    float m_horizontalMove = 0;
    public bool m_HasTouchedBottom = false;

    private bool m_SwapRequested = false;
    /// <summary>
    /// Counts down in OnGUI; swap requests are read and acted on only while it is at or below zero.
    /// </summary>
    float m_SwapLock = 0f;
    int m_SwapFrame = -1;
    int m_GuiFrame = -1;
    public float m_DashLock = 0f;

    bool m_DackRecharging = false;
    public float m_DashRechargeMultiplier = 2.0f;

    // Use this for initialization
    void Start () {
        SawpPlayers();
        m_TargetPosition = gameObject.transform.position;
    }

    public bool IsColorColisionValid(ObjectColor otherColor, ColisionWith colisionType, ref ColisionWith result)
    {
        // result is filled even when false is returned, so callers always learn whether the colors
        // matched.
        result = otherColor != color ? ColisionWith.DifferentColor : ColisionWith.SameColor;
        switch (colisionType)
        {
            case ColisionWith.AllColor:
                    return true;
            case ColisionWith.DifferentColor:
                    return otherColor != color;
            case ColisionWith.SameColor:
                    return otherColor == color;
            default:
                break;
        }

        return false;
    }
    
    // Update is called once per frame
    void Update ()
    {
        // Holding dash drains m_DashLock by real time. At zero the meter must refill at
        // m_DashRechargeMultiplier times real speed up to m_CooldownDash before dashing works
        // again, so with the defaults one second of dashing needs half a second of refill.
        if(m_DashLock <= 0)
        {
            m_DackRecharging = true;
        }

        if (m_DackRecharging == false && m_IsPlayerOne && Input.GetAxis("DashLP1") != 0f)
        {
            // Scales only the sideways input gathered since the last Update; the default of 3
            // triples it.
            m_horizontalMove *= m_DashSpeed;
            m_DashLock -= Time.deltaTime;
        }
        else if (m_DackRecharging == false && !m_IsPlayerOne && Input.GetAxis("DashLP2") != 0f)
        {
            m_horizontalMove *= m_DashSpeed;
            m_DashLock -= Time.deltaTime;
        }
        else
        {
            if(m_DashLock < m_CooldownDash)
            {
                m_DashLock += Time.deltaTime * m_DashRechargeMultiplier;
            }
            else
            {
                m_DackRecharging = false;
            }
        }

        // A swap made by the other player's Update this frame stays marked until the next frame.
        if (m_SwapFrame != Time.frameCount)
        {
            m_HadJustSwaped = false;
        }

        if(m_HasTouchedBottom == false)
        {
            float horizontaltarget = 0;

            // The clamp is applied to the target before this frame's step, so the target may sit
            // one step past a bound until the next Update.
            if (m_IsLeft == false)
            {
                // The right-hand player is kept between one unit right of the center marker and
                // 4.5 units left of the right marker.
                if(m_TargetPosition.x < m_Center.transform.position.x + 1)
                {
                    m_TargetPosition.x = m_Center.transform.position.x + 1;
                }

                if (m_TargetPosition.x > m_Right.transform.position.x - 4.5f)
                {
                    m_TargetPosition.x = m_Right.transform.position.x - 4.5f;
                }
            }
            else
            {
                // The left-hand player is kept between two units right of the left marker and two
                // units left of the center marker.
                if (m_TargetPosition.x > m_Center.transform.position.x - 2)
                {
                    m_TargetPosition.x = m_Center.transform.position.x - 2;
                }

                if (m_TargetPosition.x < m_Left.transform.position.x + 2)
                {
                    m_TargetPosition.x = m_Left.transform.position.x + 2;
                }
            }

            horizontaltarget = m_horizontalMove * m_MoveSpeed;
            m_horizontalMove = 0;

            Vector3 targetPos = new Vector3(horizontaltarget, -1 * (m_BaseFallSpeed + GameControler.instance.GetExtraSpeed()), 0);
            // The target falls at the shared speed per second, while the object covers 70% of its
            // remaining gap each frame regardless of frame time, so a gap of 1 unit becomes 0.3
            // after one frame.
            m_TargetPosition += targetPos * Time.deltaTime;

            Vector3 towardTarget = m_TargetPosition - gameObject.transform.position;
            gameObject.transform.position += towardTarget * .7f;
        }

        // Whichever player updates first performs both swaps. SawpPlayers clears both requests, so
        // the other player's Update does not swap back.
        if(m_SwapLock <= 0)
        {
            Falling otherFalling = m_OtherPlayer.GetComponent<Falling>();
            if (m_SwapRequested && otherFalling.m_SwapRequested)
            {
                otherFalling.SawpPlayers();
                SawpPlayers();
            }
        }
    }

    /// <summary>
    /// Flips the color: anything but Rose becomes Rose, and Rose becomes Bleu. It then shows the
    /// matching child, starts the cooldown and records the swap frame. Start calls it once, so the
    /// starting color is the flip of the Inspector value.
    /// </summary>
    public void SawpPlayers()
    {
        m_HadJustSwaped = true;
        m_SwapFrame = Time.frameCount;
        m_SwapLock = m_CooldownSwap;
        m_SwapRequested = false;

        // Each side clears the other's request particles, so a paired swap clears both.
        m_OtherPlayer.transform.Find("ParticleRose").gameObject.active = false;
        m_OtherPlayer.transform.Find("ParticleBlue").gameObject.active = false;

        color = color != ObjectColor.Rose ? ObjectColor.Rose : ObjectColor.Bleu;

        if (color == ObjectColor.Rose)
        {
            transform.Find("Rose").gameObject.active = true;
            transform.Find("Bleu").gameObject.active = false;
        }
        else
        {
            transform.Find("Rose").gameObject.active = false;
            transform.Find("Bleu").gameObject.active = true;
        }

        if(m_IsPlayerOne)
        {
            swapSFX.Play();
        }
    }

 
    /// <summary>
    /// OnGUI can run several times per frame, so only its first call in a frame changes the lock and
    /// gathers input.
    /// </summary>
    void OnGUI()
    {
        if (m_GuiFrame == Time.frameCount)
        {
            return;
        }
        m_GuiFrame = Time.frameCount;

        m_SwapLock -= Time.deltaTime;
        if (m_IsPlayerOne)
        {
            m_horizontalMove += Input.GetAxis("HorizontalP1");
        }
        else if (!m_IsPlayerOne)
        {
            m_horizontalMove += Input.GetAxis("HorizontalP2");
        }

        trigger = Input.GetAxis("DashLP2");

        // Vertical input moves the target only while the offset is strictly inside
        // ±m_VerticalOffset. Its per-second rate is capped at 0.2 below the fall speed, so pushing
        // up slows the descent but never reverses it.
        if (m_CurrentVerticalOffset < m_VerticalOffset && m_CurrentVerticalOffset > -m_VerticalOffset)
        {
            float speed = Mathf.Min(m_MoveSpeed, m_BaseFallSpeed + GameControler.instance.GetExtraSpeed() - 0.2f) * Time.deltaTime * (m_IsPlayerOne ? Input.GetAxis("VerticalP1") : Input.GetAxis("VerticalP2"));
            m_TargetPosition += new Vector3(0, speed, 0);
            m_CurrentVerticalOffset += speed;
            
        }

        if (m_CurrentVerticalOffset != 0)
        {
            // Pulls the offset back toward zero. For a negative offset Mathf.Min returns the
            // offset itself, so speed is negative and subtracting it lifts the target. With
            // moveSpeed 1, offset 2 and deltaTime 0.02, the target drops 0.005. Offsets within
            // ±0.3 are left alone.
            float speed = (Mathf.Min(m_MoveSpeed, m_CurrentVerticalOffset) * Time.deltaTime) / 4f;

            if (m_CurrentVerticalOffset > 0.3f || m_CurrentVerticalOffset < -0.3f)
            {
                m_TargetPosition -= new Vector3(0, speed, 0);
                m_CurrentVerticalOffset -= speed;
            }
        }

        if (m_SwapLock <= 0)
        {
            if ((m_IsPlayerOne && Input.GetAxis("SwapP1") == 1) || (!m_IsPlayerOne && Input.GetAxis("SwapP2") == 1))
            {
                m_SwapRequested = true;
                if(askToSwap.isPlaying == false)
                {
                    askToSwap.Play();
                }

                if (color == ObjectColor.Bleu)
                {
                    m_OtherPlayer.transform.Find("ParticleBlue").gameObject.active = true;
                    transform.Find("ParticleBlue").gameObject.active = true;

                }
                else
                {
                    m_OtherPlayer.transform.Find("ParticleRose").gameObject.active = true;
                    transform.Find("ParticleRose").gameObject.active = true;
                }

            } else
            {
                // Releasing clears the request, so a swap needs both players holding at the same
                // time.
                m_SwapRequested = false;

                if (color == ObjectColor.Rose)
                {
                    m_OtherPlayer.transform.Find("ParticleRose").gameObject.active = false;
                    transform.Find("ParticleRose").gameObject.active = false;
                }
                else
                {
                    m_OtherPlayer.transform.Find("ParticleBlue").gameObject.active = false;
                    transform.Find("ParticleBlue").gameObject.active = false;
                }

            }
        }

    }

    void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.tag == "Finish")
        {
            // The controller decides whether this ending counts; only then does the player stop
            // moving and hide both color visuals.
            if(GameControler.instance.OnModuleEnding(m_IsPlayerOne))
            {
                m_HasTouchedBottom = true;

                transform.Find("Rose").gameObject.active = false;
                transform.Find("Bleu").gameObject.active = false;
            }
        }
    }
}
