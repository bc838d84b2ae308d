/*
 * Right-column card that stores its pair id and a matched flag. ValidateMatch compares the id with
 * the term's and uses the flag to refuse a second match.
 */
using UnityEngine;
using TMPro;

namespace Telrotor.MiniGames.DefinitionMatching
{
    public class UIDefinitionNode : MonoBehaviour
    {
        public TextMeshProUGUI itemText;

        public RectTransform connectionAnchor;

        // What definition ID is assigned to this node
        [HideInInspector]
        public string assignedId;
        
        [HideInInspector]
        public bool isMatched = false;

        public void Setup(string id, string text)
        {
            assignedId = id;
            if (itemText != null)
            {
                itemText.text = text;
            }
            // The flag is cleared, so a node that is set up again starts unmatched.
            isMatched = false;
        }

        public void MarkAsMatched()
        {
            isMatched = true;
        }
    }
}
