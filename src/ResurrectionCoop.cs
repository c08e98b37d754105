/*
 * Runs the revival circle left where a co-op hero or a bot fell. The owning client counts down
 * timeBeforeDeath; when it runs out, the hero gets the Death RPC and the circle is destroyed.
 * While a Hero-tagged collider stands inside, the owner drains currentTime to zero instead and
 * then revives the tank. Leaving the circle resumes the countdown and refills currentTime. The
 * owner streams both timers to other copies, which only display them. The owner can also revive
 * with a stored resurrection or buy one and wait for it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ResurrectionCoop : MonoBehaviour
{
    [HideInInspector]
    public HeroCoop tank;
    [HideInInspector]
    public BotTank bot;

    [SerializeField]
    private Image image;
    [SerializeField]
    private float maxresTime = 5;
    /// <summary>
    /// Revival progress: starts at maxresTime and falls to zero while someone stands inside. The
    /// image shows 1 - currentTime/maxresTime.
    /// </summary>
    private float currentTime;
    [SerializeField]
    private float timeBeforeDeath = 15;
    [SerializeField]
    private TextMesh textTimer;
    [SerializeField]
    private SpriteRenderer cross;

    [SerializeField] private GameObject prefabRessurectionFx;

    [SerializeField]
    private Text textCountRes;
    [SerializeField]
    private Text textResPrice;
    [SerializeField]
    private int timeForPurchase = 25;

    private Coroutine onStay;
    private Coroutine time;
    private Coroutine crossCor;
    private PhotonView view;

    private void Start()
    {
        view = GetComponent<PhotonView>();
        currentTime = maxresTime;

        // Only the owner runs the timers. Other copies receive the values in
        // OnPhotonSerializeView.
        if (view.isMine)
            time = StartCoroutine(Timer());

        if (view.isMine && bot == null)
        {
            // The stored-resurrection count and price are shown only to the owner of a player
            // tank. Bots and remote copies hide them.
            textCountRes.text = SaveLoad.savesCollection.CountRes.ToString();
            textResPrice.text = Purchaser.GetPriceDoubleHealth();
        }
        else
        {
            textCountRes.transform.parent.gameObject.SetActive(false);
            textResPrice.transform.parent.gameObject.SetActive(false);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.tag == "Hero")
        {
            if (view.isMine)
            {
                onStay = StartCoroutine(Fill());
                // Entering swaps the death countdown for the fill; leaving does the reverse. The
                // cross fade runs on every copy.
                StopCoroutine(time);
            }

            // The previous fade is stopped so a fade-in and a fade-out never run together.
            if (crossCor != null)
                StopCoroutine(crossCor);
            crossCor = StartCoroutine(Cross(true));
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Hero")
        {
            if (view.isMine)
            {
                StopCoroutine(onStay);
                time = StartCoroutine(Timer());
            }

            if (crossCor != null)
                StopCoroutine(crossCor);
            crossCor = StartCoroutine(Cross(false));
        }
    }

    private IEnumerator Cross(bool hideIt)
    {
        if (hideIt)
        {
            while (cross.color.a > 0)
            {
                // Alpha changes by one unit per second, so a full fade takes about a second.
                cross.color = new Color(cross.color.r, cross.color.g, cross.color.b, cross.color.a - Time.deltaTime);
                yield return null;
            }
        }
        else
        {
            while (cross.color.a < 1)
            {
                cross.color = new Color(cross.color.r, cross.color.g, cross.color.b, cross.color.a + Time.deltaTime);
                yield return null;
            }
        }
    }

    private IEnumerator Fill()
    {
        while (currentTime > 0)
        {
            currentTime -= Time.deltaTime;
            yield return null;
        }

        if (bot == null)
        {
            // The RPC is called by its string name because the method is private in HeroCoop.
            tank.view.RPC("Ressurection", PhotonTargets.All);
        }
        else
        {
            bot.Resurrection();
        }

        view.RPC(nameof(PlayResurrectionFx), PhotonTargets.All);

        PhotonNetwork.Destroy(gameObject);
    }

    private IEnumerator Timer()
    {
        textTimer.gameObject.SetActive(true);
        textTimer.text = timeBeforeDeath.ToString();

        while (timeBeforeDeath > 0)
        {
            timeBeforeDeath -= Time.deltaTime;

            if (currentTime < maxresTime)
            {
                // While nobody stands inside, progress recovers five times faster than it drains:
                // 2 seconds of drain are restored in 0.4.
                currentTime += Time.deltaTime * 5;
            }
            yield return null;
        }

        if (bot == null)
        {
            // Bots get no Death call; only the circle is removed.
            tank.view.RPC("Death", PhotonTargets.All);
        }

        PhotonNetwork.Destroy(gameObject);
    }

    private void Update()
    {
        image.fillAmount = 1 - (currentTime / maxresTime);
        // The timer text is rounded to whole seconds, so 14.6 shows as 15.
        textTimer.text = System.Math.Round(timeBeforeDeath).ToString();

    }

    private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        float syncedTimeBeforeDeath = timeBeforeDeath;
        float syncedCurrentTime = currentTime;


        stream.Serialize(ref syncedTimeBeforeDeath);
        stream.Serialize(ref syncedCurrentTime);

        if (stream.isReading)
        {
            timeBeforeDeath = syncedTimeBeforeDeath;
            currentTime = syncedCurrentTime;
        }
    }


    public void SelfRes()
    {
        if (SaveLoad.savesCollection.CountRes > 0)
        {
            // The timer and fill coroutines are stopped first so neither can finish after the
            // revival.
            StopAllCoroutines();
            SaveLoad.DecreaseRes(1);
            view.RPC(nameof(PlayResurrectionFx), PhotonTargets.All);
            PhotonNetwork.Destroy(gameObject);
            tank.view.RPC("Ressurection", PhotonTargets.All);
            AnalyticsManager.LogEvent("ResUse");
        }
    }

    [PunRPC]
    private void PlayResurrectionFx()
    {
        // The effect appears only while the death countdown, synced on remote copies, has not
        // expired.
        if (timeBeforeDeath > 0)
        {
            Vector3 pos = new Vector3(transform.position.x, prefabRessurectionFx.transform.position.y, transform.position.z);
            GameObject Effect_Ressurection = Instantiate(prefabRessurectionFx, pos, prefabRessurectionFx.transform.rotation);
            Destroy(Effect_Ressurection, 1f);
        }
    }

    private IEnumerator WaitingPurchase()
    {
        float timer = timeForPurchase;

        // Checks the stored count each frame for up to timeForPurchase seconds and spends a
        // resurrection as soon as one exists. Otherwise the countdown resumes from the
        // timeBeforeDeath left over, not from the start.
        while(timer > 0)
        {
            if (SaveLoad.savesCollection.CountRes > 0)
            {
                SelfRes();
                yield break;
            }

            timer -= Time.deltaTime;
            yield return null;
        }

        time = StartCoroutine(Timer());
    }

    public void BuyResurrection()
    {
        // The death countdown is paused while the purchase is pending.
        StopCoroutine(time);

        UIAnalyticEvents.whereIt = "Hell";
        FindObjectOfType<Purchaser>().BuyResurrection();

        StartCoroutine(WaitingPurchase());
    }
}
