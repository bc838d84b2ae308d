/*
 * Asset pairing a term with its definition; the id is the only field matching compares.
 */
using UnityEngine;

namespace Telrotor.MiniGames.DefinitionMatching
{
    [CreateAssetMenu(fileName = "NewMatchItem", menuName = "Telrotor/MiniGames/Match Item Data")]
    public class MatchItemData : ScriptableObject
    {
        public string id;
        
        public string term;
        
        [TextArea(2, 4)]
        public string definition;
    }
}
