/*
 * A challenge row in the UI whose skip and claim handlers pass its challengeId to the UIChallenges
 * component reached through the GameState singleton.
 */
using TMPro;
using UnityEngine;

public class ChallengeItem : MonoBehaviour
{
    public int challengeId = 0;
    public TextMeshProUGUI title;
    public TextMeshProUGUI description;
    public TextMeshProUGUI progress;
    public GameObject skipButton;
    public GameObject claimButton;
    public GameObject completedIcon;
    public GameObject rewardInfo;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SkipChallenge()
    {
        // The component is looked up on every call, so a missing UIChallenges component makes this
        // throw.
        GameState.Instance.gameUI.UIChallenges.GetComponent<UIChallenges>().SkipChallenge(challengeId);
    }
    public void CliamReward()
    {
        GameState.Instance.gameUI.UIChallenges.GetComponent<UIChallenges>().ClaimChallenge(challengeId);
    }
}
