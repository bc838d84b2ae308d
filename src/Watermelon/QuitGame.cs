/*
 * KeluarGame closes the running player through Application.Quit, which the Editor ignores.
 */
using UnityEngine;

namespace Watermelon
{
    public class QuitGame : MonoBehaviour
    {
        public void KeluarGame()
        {
            Application.Quit();
        }
    }
}
