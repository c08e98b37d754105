/*
 * Walks the player through three steps: move, tap to shoot, then the aim button. Each step's
 * control reports through a TapCallback. Walk reveals the shoot prompt after 2 s, and Shoot swaps
 * the attack area for the aim button after 4 s. The hero is made immune to damage and untagged at
 * the start. The Hero tag comes back only after the last step, so tag-based checks such as
 * EnemyTank line of sight and Teleport triggers skip the hero until then.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour
{
    [SerializeField] private GameObject JoystickButton;
    [SerializeField] private GameObject AttackButton;
    [SerializeField] private GameObject AttackArea;
    [SerializeField] private GameObject TutorialWalk;
    [SerializeField] private GameObject TutorialShoot;
    [SerializeField] private GameObject AnimationShoot;
    [SerializeField] private GameObject TutorialAutoAimShoot;

    void Start()
    {
        // These stay hidden until their step is reached.
        this.AttackButton.SetActive(false);
        this.AttackArea.SetActive(false);

        // Each TapCallback fires only once, so each step advances a single time.
        this.JoystickButton.AddComponent<TapCallback>();
        this.JoystickButton.GetComponent<TapCallback>().SetValues(this.TapCallback, "Walk");
        this.AttackArea.AddComponent<TapCallback>();
        this.AttackArea.GetComponent<TapCallback>().SetValues(this.TapCallback, "Shoot");
        this.AttackButton.AddComponent<TapCallback>();
        this.AttackButton.GetComponent<TapCallback>().SetValues(this.TapCallback, "AimShoot");

        TutorialWalk.SetActive(true);

        GameManager.hero.NoTakingDamage();
        GameManager.hero.tag = "Untagged";
    }

    public void TapCallback(string name)
    {
        switch (name)
        {
            case "Walk":
            {
                TutorialWalk.SetActive(false);
                Invoke(nameof(this.GoShoot), 2);

                break;
            }
            case "Shoot":
            {
                TutorialShoot.SetActive(false);
                AnimationShoot.SetActive(false);
                Invoke(nameof(this.GoAimShoot), 4); 

                break;
            }
            case "AimShoot":
            {
                // Restores the tag cleared in Start. Damage stays disabled.
                GameManager.hero.tag = "Hero";
                TutorialAutoAimShoot.SetActive(false);

                break;
            }
        }        
    }

    private void GoShoot()
    {
        this.AttackArea.SetActive(true);
        TutorialShoot.SetActive(true);
        AnimationShoot.SetActive(true);
    }

    private void GoAimShoot()
    {
        this.AttackArea.SetActive(false);
        this.AttackButton.SetActive(true);
        TutorialAutoAimShoot.SetActive(true);
    }
}
