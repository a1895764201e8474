/*
 * On the first trigger entry, fills the four neighbouring cells 10 units away along x and z with
 * random block prefabs. Any cell where colliders already sit is skipped. The use flag limits this
 * to once per instance.
 */
using UnityEngine;

public class generation : MonoBehaviour {
    public GameObject freeBlock;
    public GameObject oneBlock;
    public GameObject twoBlock;
    bool use = false;

    void Start () {
        // Strips the "(Clone)" suffix that Instantiate adds to the parent's name.
        transform.parent.gameObject.name = transform.parent.gameObject.name.Replace("(Clone)", string.Empty);
    }

    void OnTriggerEnter ()
    {
        if (use == false)
        {
            Gen(new Vector3(transform.position.x - 10, 0, transform.position.z), 1);
            Gen(new Vector3(transform.position.x + 10, 0, transform.position.z), 1);
            Gen(new Vector3(transform.position.x, 0, transform.position.z + 10), 1);
            Gen(new Vector3(transform.position.x, 0, transform.position.z - 10), 1);
        }

        use = true;
    }

    private void Gen(Vector3 center, float radius)
    {
        // A radius-1 sphere at y = 0 tests whether a block already occupies that cell.
        Collider[] hitColliders = Physics.OverlapSphere(center, radius);

        if (hitColliders.Length == 0)
        {
            // The upper bound is exclusive, so rnd is 0, 1 or 2, and each value picks one of the
            // three prefabs.
            int rnd = Random.Range(0, 3);
            switch (rnd)
            {
                case 0:
                    {
                        Instantiate(freeBlock, center, Quaternion.identity);
                        break;
                    }
                case 1:
                    {
                        Instantiate(oneBlock, center, Quaternion.identity);
                        break;
                    }
                case 2:
                    {
                        Instantiate(twoBlock, center, Quaternion.identity);
                        break;
                    }
            }
        }
    }
}
