/*
 * Gives a trigger object a color and scores it when a falling player touches it under its color
 * rule, either on entry or when a player swaps color while still overlapping. The score goes to
 * the game controller, and the object is destroyed if destroyOnHit is set.
 */
using UnityEngine;

public class Colectable : MonoBehaviour
{
    public ObjectColor color;

    public ColisionWith colisionType;

    public float sameColorScore = 10;
    public float differentColorScore = 10;
    public bool destroyOnHit = true;

    void OnValidate()
    {
        UpdateColor();
    }

    // Use this for initialization
    void Start()
    {
        UpdateColor();

        SphereCollider c = transform.GetComponent<SphereCollider>();
        if(c != null)
        {
            c.isTrigger = true;
        }
    }

    /// <summary>
    /// Gray means "keep the current color", so Gray itself can never be set through this parameter;
    /// the color goes to the controller only when a controller instance exists.
    /// </summary>
    public void UpdateColor(ObjectColor newColor = ObjectColor.Gray)
    {
        if(newColor != ObjectColor.Gray)
        {
            color = newColor;
        }

        GameControler g = GameControler.instance;
        if (g != null)
        {
            GameControler.instance.SetColor(color, gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {    
    }

    void OnTriggerEnter(Collider other)
    {
        Falling falling = other.gameObject.GetComponent<Falling>();
        ColisionWith likeType = new ColisionWith();

        if (falling != null && falling.IsColorColisionValid(color, colisionType, ref likeType))
        {     
            OnColectibleColect(likeType, other.ClosestPoint(transform.position));
        }
    }

    /// <summary>
    /// Entry fires once, so this catches a player who was already inside and whose just-swapped
    /// flag is set, re-checking the rule against the player's new color.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        Falling falling = other.gameObject.GetComponent<Falling>();
        ColisionWith likeType = new ColisionWith();

        if (falling != null && falling.m_HadJustSwaped && falling.IsColorColisionValid(color, colisionType, ref likeType))
        {
            OnColectibleColect(likeType, other.ClosestPoint(transform.position));
        }
    }

    private void OnColectibleColect(ColisionWith colisionResult, Vector3 position)
    {
        float score = 0;

        // likeType always holds SameColor or DifferentColor, so an AllColor collectable still pays
        // the score for the actual color match.
        switch(colisionResult)
        {
            case ColisionWith.DifferentColor:
                score = differentColorScore;
                break;
            case ColisionWith.SameColor:
                score = sameColorScore;
                break;
        }

        GameControler.instance.AddScore(score, position);

        if (destroyOnHit)
        {
            Destroy(gameObject);
        }
    }
}
