/*
 * Asset describing one card: its name, an optional sprite, the category it belongs to, and a note
 * shown in review only when not empty.
 */
using UnityEngine;

namespace Telrotor.MiniGames.DMClassification
{
    [CreateAssetMenu(fileName = "NewDMItem", menuName = "Telrotor/MiniGames/DM Item Data")]
    public class DMMiniGameItemData : ScriptableObject
    {
        public string id;
        
        public string itemName;
        
        public Sprite itemImage;
        
        public DMCategory correctCategory;
        
        [TextArea(2, 4)]
        public string educationalNote;
    }

    public enum DMCategory
    {
        Gejala,
        FaktorRisiko
    }
}
