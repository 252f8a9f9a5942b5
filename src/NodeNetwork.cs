/*
 * Keeps a set of navigation nodes, each tied to a scene transform, and rebuilds that set from
 * marker objects found in the hierarchy. GenerateNodesFromDummies picks suitably named markers
 * that lie inside this object's box colliders, and GetNode looks a node up by its transform.
 */
using System;
using UnityEngine;
using WelbeVel;
using WelbeVel.Utility;

public class NodeNetwork : MonoBehaviour
{
    public Node[] Nodes = new Node[0];

    [Serializable]
    public class Node
    {
        public Transform myTransform;
        public Transform[] NodeConnections = new Transform[0];
    }

    /// <summary>
    /// Searches linearly by transform reference; logs an error and returns null when no node
    /// matches.
    /// </summary>
    public Node GetNode(Transform nodeToFind)
    {
        Node node = null;

        foreach (var n in Nodes)
        {
            if(n.myTransform == nodeToFind)
            {
                node = n;
                break;
            }
        }

        if (node == null)
        {
            Debug.LogError("Node can't be found!");
        }

        return node;
    }

    public void GenerateNodesFromDummies(string key, string ignoreKey)
    {
        // Only box colliders on this object bound the search; with none, no marker is accepted and
        // Nodes ends up empty.
        var boxes = GetComponents<BoxCollider>();
        Nodes = new Node[0];

        // Searches the whole hierarchy from the root, including the root itself, not only the
        // children of this object.
        var transforms = transform.root.gameObject.GetComponentsInChildren<Transform>();

        foreach (var child in transforms)
        {
            if (child.name.Contains(key) && !child.name.Contains(ignoreKey))
            {
                // This is a node!

                bool insideBounds = false;

                foreach (var bounds in boxes)
                {
                    if (bounds.bounds.Contains(child.position))
                    {
                        insideBounds = true;
                        break;
                    }
                }

                if (!insideBounds)
                    continue;

                bool nodeExists = false;

                foreach(var n in Nodes)
                {
                    if(n == null)
                        continue;

                    // Unity's Vector3 equality treats nearly identical positions as equal, so
                    // markers stacked at one spot produce a single node.
                    if( n.myTransform.position == child.position)
                    {
                        nodeExists = true;
                        break;
                    }
                }

                if(!nodeExists)
                {
                    Debug.Log("Create Node");
                    Node newNode = new Node();
                    newNode.myTransform = child;

                    Nodes = Nodes.Add(newNode);
                }
            }
        }
    }
}
