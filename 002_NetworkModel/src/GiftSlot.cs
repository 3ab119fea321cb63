/*
 * Displays a single reward. Assigning a different reward, or enabling the object, first hides
 * every element. It then shows only the ones that match the reward type: a money or premium label,
 * an upgrade part, a blueprint sprite with the car texture, the car texture alone, or a crate
 * sprite. An amount counter is added when more than one item is given.
 */
using UnityEngine;


public class GiftSlot : MonoBehaviour
{
    public UpgradePart upgradePart;
    public UILabel moneyLabel;
    public UILabel premiumLabel;
    public CarTexture carTexture;

    public UISprite blueprintSilver;
    public UISprite blueprintGold;
    public UISprite crateIron;
    public UISprite cratePlatinum;

    public UILabel counter;

    private Reward _reward;
    /// <summary>
    /// The setter repaints only when a different reward is assigned. Assigning the same reward
    /// again does nothing.
    /// </summary>
    public Reward reward
    {
        get { return _reward; }
        set
        {
            if (_reward != value)
            {
                _reward = value;
                Repaint();
            }
        }
    }

    void OnEnable()
    {
        Repaint();
    }

    /// <summary>
    /// Everything is hidden first, so a null reward leaves the slot blank.
    /// </summary>
    private void Repaint()
    {
        HideAll();
        if (_reward == null)
            return;

        // The counter appears only for amounts above 1. For example, 3 is shown as x3.
        if (reward.amount > 1)
        {
            counter.SetActiveSafe(true);
            counter.text = "x" + reward.amount;
        }
        else
        {
            counter.SetActiveSafe(false);
        }

        // Reward types not listed below show nothing except a possible counter.
        switch (_reward.type)
        {
            // Money and premium both use Money formatting, with the other currency set to zero.
            case Reward.Type.Money:
                moneyLabel.SetActiveSafe(true);
                moneyLabel.text = (new Money(_reward.money, 0)).ToString(" ", true);
                break;
            case Reward.Type.Premium:
                premiumLabel.SetActiveSafe(true);
                premiumLabel.text = (new Money(0, _reward.premium)).ToString(" ", true);
                break;
            // Fixed upgrade rewards take category and grade from the reward itself. The random
            // variants take them from its randomUpgradeCard.
            case Reward.Type.UpgradeCard:
            case Reward.Type.UpgradePart:
                upgradePart.SetActiveSafe(true);
                upgradePart.carClass = _reward.carClass;
                upgradePart.category = _reward.upgradeCategory;
                upgradePart.grade = _reward.upgradeGrade;
                upgradePart.Repaint();
                break;
            case Reward.Type.UpgradeCardRandom:
            case Reward.Type.UpgradeCardRandomCategory:
            case Reward.Type.UpgradeCardRandomGrade:
                upgradePart.SetActiveSafe(true);
                upgradePart.carClass = _reward.carClass;
                upgradePart.category = _reward.randomUpgradeCard.upgradeCategory;
                upgradePart.grade = _reward.randomUpgradeCard.upgradeGrade;
                upgradePart.Repaint();
                break;
            // A blueprint shows a gold or silver sprite plus the car texture, loaded with the
            // modification from CarBlueprints.
            case Reward.Type.Blueprint:
                if (_reward.isGoldBluePrint)
                    blueprintGold.SetActiveSafe(true);
                else
                    blueprintSilver.SetActiveSafe(true);
                carTexture.SetActiveSafe(true);
                var mod2 = CarBlueprints.CarModification(_reward.carName);
                carTexture.SetCarNameByID(_reward.carName);
                carTexture.LoadTexture(_reward.carName, mod2);
                break;
            case Reward.Type.Car:
                carTexture.SetActiveSafe(true);
                var mod3 = CarBlueprints.CarModification(_reward.carName);
                carTexture.SetCarNameByID(_reward.carName);
                carTexture.LoadTexture(_reward.carName, mod3);
                break;
            // Crate rewards show only their sprite.
            case Reward.Type.IronCrate:
                crateIron.SetActiveSafe(true);
                break;
            case Reward.Type.PlatinumCrate:
                cratePlatinum.SetActiveSafe(true);
                break;
        }
    }

    void HideAll()
    {
        moneyLabel.SetActiveSafe(false);
        premiumLabel.SetActiveSafe(false);
        upgradePart.SetActiveSafe(false);
        carTexture.SetActiveSafe(false);
        blueprintSilver.SetActiveSafe(false);
        blueprintGold.SetActiveSafe(false);
        crateIron.SetActiveSafe(false);
        cratePlatinum.SetActiveSafe(false);
        counter.SetActiveSafe(false);
    }
}
