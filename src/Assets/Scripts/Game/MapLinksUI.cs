/*
 * Draws a chain between two transforms as a row of sprite links spread evenly from link1 to link2.
 * Init builds the links once, and each Tick repositions them while the chain is active. Enable and
 * Disable switch the whole chain on and off.
 */
using UnityEngine;

namespace CALNEVEL
{
    public class ChainLinks
    {
        public GameObject gameObject;
        public Transform transform;
        public Transform link1;
        public SpriteRenderer[] links;
        public Transform link2;

        public bool initialized = false;

        public void Init(Transform parent, Transform link1, Transform link2, Sprite linkSprite, int linkCount)
        {
            if (initialized) return;

            // An existing GameObject is reused if there is one; the links are still created here.
            if (this.gameObject == null)
            {
                gameObject = new GameObject("ChainLinks");
                transform = gameObject.transform;
                transform.SetParent(parent, false);
            }

            this.link1 = link1;
            this.link2 = link2;

            links = new SpriteRenderer[linkCount];
            for (int i = 0; i < linkCount; i++)
            {
                SpriteRenderer link = new GameObject("Link").AddComponent<SpriteRenderer>();
                link.sprite = linkSprite;
                // Earlier links get a higher sorting order, so they draw on top of later ones.
                link.sortingOrder = 1 - i;
                link.transform.SetParent(transform);

                links[i] = link;
            }

            initialized = true;
        }

        public void Tick()
        {
            if (!gameObject.activeInHierarchy) return;

            for (int i = 0; i < links.Length; i++)
            {
                SpriteRenderer link = links[i];
                // The links are spread evenly from end to end. For example, with 5 links the
                // fractions are 0, 0.25, 0.5, 0.75 and 1, so the first and last links sit exactly
                // on link1 and link2.
                float val = (float)i / (float)(links.Length - 1);
                link.transform.position = Vector3.Lerp(link1.position, link2.position, val);
            }
        }

        public void Enable() { gameObject.SetActive(true); }
        public void Disable() { gameObject.SetActive(false); }
    }
}
