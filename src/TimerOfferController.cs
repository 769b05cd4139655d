using System;
using UnityEngine;

/// <summary>
/// The limited starter offer: it runs for offerHours from its first showing. The start is saved, so
/// a restart keeps the expiry.
/// </summary>
public class TimerOfferController : MonoBehaviour
{
    [SerializeField]
    private float offerHours = 48;

    public bool OfferHasExpired()
    {
        if (GameData.LoadOfferStart() == DateTime.MinValue)
        {
            GameData.SaveOfferStart(DateTime.UtcNow);
        }
        return DateTime.UtcNow > GameData.LoadOfferStart().AddHours(offerHours);
    }
}
