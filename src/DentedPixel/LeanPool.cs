using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DentedPixel {

    /// <summary>
    ///     An object pool that can improve performance if you retrieve/giveup (on deactivation) lots of objects<br />
    ///     Here is an example that returns the next five audio-sources:<br />
    ///     LeanPool {GameObject}.retrieve().GetComponent&lt;AudioSource&gt;() <br /><br />
    ///     <strong>You Have To "init" this if you don't pass the array as a param:</strong> <br />
    ///     LeanPool {GameObject}.init( array{GameObject[]} ) <br />
    ///     or <br />
    ///     LeanPool {GameObject}.init(instanceToDuplicate{GameObject}, numberToCreate{int}) <br />
    /// </summary>
    public class LeanPool {
        private GameObject[] array; // The game objects in this pool
        /// <summary>
        /// Starts at -1 so the first retrieve checks slot 0. After that, scanning resumes just past
        /// the last slot handed out.
        /// </summary>
        private int retrieveIndex = -1; // Use this to retrieve the oldest item first
        private Queue<GameObject> oldestItems; // This is used to retrieve the oldest items constantly

        /// <summary>
        ///     Init a pool of clones of "prefab"
        /// </summary>
        /// <param name="prefab">
        ///     The game object to clone in the init process
        /// </param>
        /// <param name="count">
        ///     The total number of game objects that you want to repeat around<br />
        ///     (When this number is surpassed wait for a pool game object to "giveup" to retrieve it). <br />
        ///     You can also create another LeanPool for overflow
        /// </param>
        /// <param name="parent">
        ///     Storage parent for the cloned game objects 
        /// </param>
        /// <param name="retrieveOldestItems">
        ///     If you want to enable LeanPool.retrieveOldest() to cycle through the array returning you the oldest items in the queue
        /// </param>
        /// <returns>
        ///     An array of game objects that will repeat on the retrieve() call
        /// </returns>
        public GameObject[] init(GameObject prefab, int count, Transform parent = null, bool retrieveOldestItems = true) {
            // Every clone starts inactive, and retrieve treats inactive objects as free, so count
            // is the pool's fixed capacity.
            this.array = new GameObject[count];

            if (retrieveOldestItems) {
                oldestItems = new Queue<GameObject>();
            }

            for (int i = 0; i < array.Length; i++) {
                GameObject go = MonoBehaviour.Instantiate(prefab, parent);
                go.SetActive(false); // Deactive all the game objects
                array[i] = go;
            }

            return this.array;
        }

        /// <summary>
        ///     Init a pool of clones of "array"
        /// </summary>
        /// <param name="array">
        ///     An array of game objects to cycle through and retrieve
        /// </param>
        /// <param name="retrieveOldestItems">
        ///     If you want to enable LeanPool.retrieveOldest() to cycle through the array returning you the oldest items in the queue
        /// </param>
        public void init(GameObject[] array, bool retrieveOldestItems = true) {
            // Keeps the caller's array itself. Objects already active in it count as in use.
            this.array = array;
            if (retrieveOldestItems) {
                oldestItems = new Queue<GameObject>();
            }
        }

        /// <summary>
        ///     A game object that isn't going to be needed for a while
        /// </summary>
        /// <param name="go">
        ///     The game object that is giving up the fight
        /// </param>
        public void giveup(GameObject go) {
            go.SetActive(false); // Lets deactivate the game object when its ready for retrieval later
            if (oldestItems != null) { // Free again, so no longer among the oldest items in use
                oldestItems = new Queue<GameObject>(oldestItems.Where(item => item != go));
            }
        }

        /// <summary>
        ///     Get a game objects
        /// </summary>
        /// <returns>
        ///     If there is a game object available it returns that game object otherwise it returns the oldest game object in the queue
        /// </returns>
        public GameObject retrieve() {
            // init must have run first. This visits each slot at most once, wrapping around: with
            // 3 slots and retrieveIndex at 2, the next slot checked is 0. Any inactive object
            // counts as free, including ones deactivated elsewhere.
            for (int i = 0; i < array.Length; i++) {
                retrieveIndex++;
                if (retrieveIndex >= array.Length) {
                    retrieveIndex = 0; // Position the index back to the start of the array
                }

                if (array[retrieveIndex].activeSelf) {
                    // This game object is already being used 
                    continue;
                } else {
                    // This one looks free lets send this
                    GameObject go = array[retrieveIndex];
                    go.SetActive(true);
                    // Each handout is queued so it can later be reused as the oldest item.
                    if (oldestItems != null) {
                        // Prepare it for retrieval down the road
                        oldestItems.Enqueue(go);
                    }
                    return go;
                }
            }

            // No new field was found
            // Retreive the oldest item from the queue if it was passed
            if (oldestItems != null) {
                // Get the oldest item ready 
                GameObject go = oldestItems.Dequeue();
                // Back on the end of the line it goes (It will be retrieved soon)
                oldestItems.Enqueue(go);
                // Every slot is active at this point, so the object returned is still in use and
                // the caller takes it over. Moving it to the back makes repeated calls cycle
                // through the queue. With an empty queue, Dequeue throws
                // InvalidOperationException.
                return go;
            }

            // Only reached when the oldest-item queue was turned off at init, so callers must
            // handle null.
            return null;
        }

    }
}
