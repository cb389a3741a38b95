/*
 * Keeps an undirected graph as an adjacency list and groups its nodes into connected sets. Nodes
 * must be added before any edge that joins them, and each edge is stored in both nodes' lists.
 * GetAllPaths runs a recursive depth-first search from each node not yet visited and returns one
 * list per connected component.
 */
using Autodesk.Navisworks.Gui;
using System;
using System.Collections.Generic;

namespace Veldalin.Plugins.Navisworks.ClashManager
{
    internal class Graph<T>
    {
        private Dictionary<T, List<T>> _adjacencyList;

        public Graph()
        {
            _adjacencyList = new Dictionary<T, List<T>>();
        }

        public void AddNode(T node)
        {
            if (!_adjacencyList.ContainsKey(node))
            {
                _adjacencyList[node] = new List<T>();
            }
        }

        public void AddEdge(T source, T destination)
        {
            // An edge touching an unknown node is ignored without notice. Adding the same edge
            // twice stores it twice, which the visited set makes harmless during searches.
            if (_adjacencyList.ContainsKey(source) && _adjacencyList.ContainsKey(destination))
            {
                _adjacencyList[source].Add(destination);
                _adjacencyList[destination].Add(source);
            }
        }

        public bool HasNode(T node)
        {
            return _adjacencyList.ContainsKey(node);
        }

        public List<T> GetNeighbors(T node)
        {
            if (!_adjacencyList.ContainsKey(node))
            {
                // Unknown nodes get a fresh empty list. For known nodes the stored list itself is
                // returned, so changing it changes the graph.
                return new List<T>();
            }

            return _adjacencyList[node];
        }

        /// <summary>
        /// Returns each node reachable from node, excluding node itself, in depth-first order.
        /// Nodes already in a passed-in visited set are not entered.
        /// </summary>
        public List<T> GetAllNeighborsRecursively(T node, HashSet<T> visited = null)
        {
            if (visited == null) visited = new HashSet<T>();

            var allNeighbors = new List<T>();

            GetAllNeighborsRecursivelyHelper(node, allNeighbors, visited);

            return allNeighbors;
        }

        private void GetAllNeighborsRecursivelyHelper(T node, List<T> allNeighbors, HashSet<T> visited)
        {
            visited.Add(node);

            var neighbors = GetNeighbors(node);

            foreach (var neighbor in neighbors)
            {
                if (!visited.Contains(neighbor))
                {
                    allNeighbors.Add(neighbor);
                    GetAllNeighborsRecursivelyHelper(neighbor, allNeighbors, visited);
                }
            }
        }

        /// <summary>
        /// Each entry is a connected component: the start node's reachable nodes, followed by the
        /// start node. With edges A-B and B-C and an isolated D, keys in order A, B, C, D give [B,
        /// C, A] and [D].
        /// </summary>
        public List<List<T>> GetAllPaths()
        {
            var paths = new List<List<T>>();
            var visited = new HashSet<T>();

            foreach (var node in _adjacencyList.Keys)
            {
                if (!visited.Contains(node))
                {
                    var nodesInNetwork = GetAllNeighborsRecursively(node);
                    nodesInNetwork.Add(node);
                    paths.Add(nodesInNetwork);
                    visited.AddRange(nodesInNetwork);
                }
            }

            return paths;
        }

        /// <summary>
        /// Backtracking search: a copy of each simple path from the first node is recorded. On
        /// return, current is removed from visited and from the path, so other branches can pass
        /// through it.
        /// </summary>
        private void GetAllPathsHelper(T current, List<T> currentPath, List<List<T>> paths, HashSet<T> visited)
        {
            if (visited.Contains(current))
            {
                return;
            }

            visited.Add(current);
            currentPath.Add(current);
            paths.Add(new List<T>(currentPath));

            var neighbors = GetNeighbors(current);

            foreach (var neighbor in neighbors)
            {
                GetAllPathsHelper(neighbor, currentPath, paths, visited);
            }

            visited.Remove(current);
            currentPath.RemoveAt(currentPath.Count - 1);
        }

        /// <summary>
        /// Writes each node followed by its neighbors on one console line.
        /// </summary>
        public void PrintGraph()
        {
            foreach (var node in _adjacencyList.Keys)
            {
                Console.Write($"{node}: ");

                foreach (var neighbor in _adjacencyList[node])
                {
                    Console.Write($"{neighbor} ");
                }

                Console.WriteLine();
            }
        }
    }
}
