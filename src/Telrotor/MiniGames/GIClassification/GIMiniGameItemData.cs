/*
 * Asset describing one food card: its name, an optional sprite, its glycemic index category, and a
 * note appended to the feedback when the card is misplaced.
 */
using UnityEngine;

namespace Telrotor.MiniGames.GIClassification
{
    [CreateAssetMenu(fileName = "NewGIItem", menuName = "Telrotor/MiniGames/GI Item Data")]
    public class GIMiniGameItemData : ScriptableObject
    {
        public string id;
        
        public string itemName;
        
        public Sprite itemImage;
        
        public GICategory correctCategory;
        
        [TextArea(2, 4)]
        public string educationalNote;
    }

    public enum GICategory
    {
        LowGI,
        HighGI
    }
}
