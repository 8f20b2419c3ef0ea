using UnityEngine;

/// <summary>
/// One dropped coin (gold, blue gold, gem, key or tournament point). It bursts out, falls to the
/// ground and waits there to be collected, by a tap or by CoinController's auto-collect. When
/// collected it flies to the purse and its value is paid, exactly once, before it goes back to the
/// pool.
/// </summary>
public class CoinEffect : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer coinRenderer;
    /// <summary>How fast the burst throws the coin, and how hard it falls back.</summary>
    [SerializeField]
    private float launchSpeed = 3f;
    [SerializeField]
    private float gravity = 9f;
    /// <summary>How far below its burst point the coin lands.</summary>
    [SerializeField]
    private float fallDistance = 1.5f;
    [SerializeField]
    private float collectTime = 0.4f;

    private double value;
    private Currency type;
    private Vector3 velocity;
    private float groundY;
    private bool isFalling;
    private bool isCollecting;
    private float collectCount;
    private Vector3 collectFrom;
    private Vector3 collectTo;

    public void Explsion(Vector3 position, Vector2 velocity, double value, Currency type, float scale)
    {
        this.value = value;
        this.type = type;
        this.velocity = (Vector3)velocity * launchSpeed;
        transform.position = position;
        transform.localScale = Vector3.one * scale;
        groundY = position.y - fallDistance;
        isFalling = true;
        isCollecting = false;

        Sprite[] icons = SceneInstance<CoinController>.Instance.CurrencyIcons;
        if (coinRenderer != null && icons != null && (int)type < icons.Length)
            coinRenderer.sprite = icons[(int)type];
    }

    /// <summary>The player taps the coin.</summary>
    public void OnMouseDown()
    {
        AutoCollect(false);
    }

    /// <summary>Starts collecting: at once when skipAnimation, otherwise after a flight to the purse.</summary>
    public void AutoCollect(bool skipAnimation)
    {
        if (isCollecting || !gameObject.activeSelf)
            return;
        isCollecting = true;
        isFalling = false;
        if (skipAnimation)
        {
            Collected();
            return;
        }
        collectCount = 0f;
        collectFrom = transform.position;
        // The purse is at the top of the screen.
        collectTo = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 1f, 0f));
    }

    void Update()
    {
        float deltaTime = Time.deltaTime;
        if (isFalling)
        {
            velocity.y -= gravity * deltaTime;
            transform.position += velocity * deltaTime;
            if (velocity.y < 0f && transform.position.y <= groundY)
            {
                Vector3 landed = transform.position;
                landed.y = groundY;
                transform.position = landed;
                isFalling = false;
                SceneInstance<CoinController>.Instance.AddAutoCollect(this);
            }
        }
        else if (isCollecting)
        {
            collectCount += deltaTime;
            transform.position = Vector3.Lerp(collectFrom, collectTo, collectCount / collectTime);
            if (collectCount >= collectTime)
                Collected();
        }
    }

    private void Collected()
    {
        Pay();
        SceneInstance<CoinController>.Instance.AddReusableObject(this);
        isCollecting = false;
    }

    private void Pay()
    {
        ActionController action = SceneInstance<ActionController>.Instance;
        switch (type)
        {
            case Currency.Coin:
            case Currency.BlueCoin:
                action.GainMainCurrency(value);
                break;
            case Currency.Gem:
                action.GainRainPremiumCurrency((long)System.Math.Round(value));
                break;
            case Currency.Key:
                action.GainRainRelics((long)System.Math.Round(value));
                break;
            case Currency.TournamentPoint:
                action.GainTournamentPoints((long)System.Math.Round(value));
                break;
        }
        value = 0;
    }
}
