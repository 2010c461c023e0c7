/*
 * Shows the repair cost prompt for one Repairable at a time. Show stores the target and activates
 * the panel, and Hide clears it and deactivates it. While the panel is active, Update redraws the
 * cost rows and the purchase or insufficient panel from the target each frame, so changes in the
 * player's supplies appear without another Show call.
 */
using TMPro;
using UnityEngine;

public class RepairUI : MonoBehaviour
{
    public GameObject ironContainer;

    public GameObject silverContainer;

    public GameObject goldContainer;

    public TextMeshProUGUI ironCost;

    public TextMeshProUGUI silverCost;

    public TextMeshProUGUI goldCost;

    public GameObject purchaseContainer;

    public GameObject insufficientContainer;

    private Repairable _repairable;

    public Repairable repairable
    {
        get { return _repairable; }
    }

    public void Show(Repairable repairable)
    {
        _repairable = repairable;
        gameObject.SetActive(true);
    }

    public void Update()
    {
        if (_repairable == null)
        {
            return;
        }

        // A cost row is shown only when its requirement is above zero.
        ironContainer.SetActive(_repairable.ironRequirement > 0);
        silverContainer.SetActive(_repairable.silverRequirement > 0);
        goldContainer.SetActive(_repairable.goldRequirement > 0);

        ironCost.SetText(_repairable.ironRequirement.ToString());
        silverCost.SetText(_repairable.silverRequirement.ToString());
        goldCost.SetText(_repairable.goldRequirement.ToString());

        purchaseContainer.SetActive(_repairable.CanRepair());
        insufficientContainer.SetActive(!_repairable.CanRepair());
    }

    public void Hide()
    {
        _repairable = null;
        gameObject.SetActive(false);
    }
}
