/*
 * Holds a card's description and two URL strings. Clone builds a new card through the copy
 * constructor, and CloneMe returns that copy typed as TradingCard.
 */
using System;

namespace MileTix {
[Serializable]
public class TradingCard {
    string description;
    public string Description { get  { return description; }  set  { description = value; } }
    
    string photoUrl;
    public string PhotoUrl { get  { return photoUrl; }  set  { photoUrl = value; } }

    string pageUrl;
    public string PageUrl { get  { return pageUrl; }  set  { pageUrl = value; } }

    public TradingCard() {}
    
    /// <summary>
    /// Forwards the source's three strings to the full constructor. A null source throws
    /// NullReferenceException on the property read.
    /// </summary>
    public TradingCard(TradingCard source)
        : this(source.PhotoUrl, source.PageUrl, source.Description) {}
    
    public TradingCard(string photoUrl, string pageUrl, string description) {
        PhotoUrl = photoUrl;
        PageUrl = pageUrl;
        Description = description;
        }

    public object Clone() {
        return new TradingCard(this);
        }

    public TradingCard CloneMe() {
        return (TradingCard)Clone();
        }
    }
}
