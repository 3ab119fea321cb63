/// <summary>
/// A limited-time shop offer (kept in the profile's OfferData by id): the offer manager shows the newest
/// one that passes Check, its button opens the popup; a purchase under way is reported by WaitPurchase
/// until it is granted or cancelled.
/// </summary>
public interface IOffer
{
    string id { get; }
    bool wasShowed { get; set; }
    bool Check();
    NetworkModel.OfferData GetOfferData();
    void OpenOfferPopup();
    void OnActivated();
    bool WaitPurchase();
    void CancelPurchase();
}
