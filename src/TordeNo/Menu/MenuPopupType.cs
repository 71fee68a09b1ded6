/*
 * Names the popups the menu can show: gameplay tips per enemy or item, continue, offer, rating and
 * control choice.
 */
namespace TordeNo.Menu
{
    enum MenuPopupType {GameTipSwipe, GameTipCoconut,GameTipZombie,GameTipDoors,GameTipOrcs,GameTipGhosts,GameTipWerewolf,
        GameTipArrow,GameTipFreeze,GameTipDragon,
        ContinueTombstone, LimitedOffer1, RateUs,
        Win8ChooseControl}
}
