/*
 * From OnEnable an endless coroutine picks a random node, moves toward it at speed units per
 * second until exactly there, rests waitTime seconds and picks again, possibly the same node.
 * NewTransformNodes swaps the node set and drops the current goal.
 */
using System.Collections;
using UnityEngine;

    // Moves from one node to another, chosen at random, with a rest at each.
    public sealed class MoveRandomToTransform : MonoBehaviour
    {
        [SerializeField]
        private Transform[] transformNodes;
        [SerializeField]
        private float speed = 5f;
        [SerializeField]
        private float waitTime = 2f;

        private Transform goal;

        private void OnEnable()
        {
            StartCoroutine(Moving());
        }

        public void NewTransformNodes(Transform[] nodes)
        {
            transformNodes = nodes;
            goal = null;
        }

        private IEnumerator Moving()
        {
            var waiter = new WaitForSeconds(waitTime);
            while (true)
            {
                // With no nodes the goal stays as it was, or null after NewTransformNodes, so it
                // only rests.
                if (transformNodes.Length > 0)
                    goal = transformNodes[Random.Range(0, transformNodes.Length)];

                while (goal && transform.position != goal.position)
                {
                    transform.position = Vector3.MoveTowards(transform.position, goal.position, speed * Time.deltaTime);
                    yield return null;
                }

                yield return waiter;
            }
        }
    }
