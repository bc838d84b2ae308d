/*
 * On Start, instantiates one FoodCardUI per foodList entry under contentParent and calls Setup on
 * each card, which also restores saved selections.
 */
using UnityEngine;

public class FoodListUI : MonoBehaviour
{
    [Header("Data")]
    public FoodData[] foodList;

    [Header("UI")]
    public Transform contentParent;
    public FoodCardUI foodCardPrefab;

    void Start()
    {
        PopulateFoodList();
    }

    void PopulateFoodList()
    {
        foreach (var food in foodList)
        {
            var card = Instantiate(foodCardPrefab, contentParent);
            card.Setup(food);
        }
    }
}
