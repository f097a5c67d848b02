/*
 * Extracts the outline of a triangle mesh as a loop of vertex-index edges. GetEdges makes three
 * directed edges per triangle and maps each vertex to the first vertex at the same position, so
 * split vertices share one index. FindBoundary removes pairs of opposite edges, which are the
 * edges shared by two triangles. SortEdges chains the remaining edges so each edge's End matches
 * the next edge's Start. MergeEdges joins consecutive edges that point the same way. The steps are
 * meant to run in that order. FindBoundary and SortEdges change the given list in place, while
 * GetEdges and MergeEdges build new lists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects
{
	public static class EdgeHelpers
	{
		public struct Edge
		{
			public int Start;
			public int End;
			/// <summary>
			/// Holds the offset into the index array, a multiple of 3, so the second triangle
			/// stores 3.
			/// </summary>
			public int TriangleIndex;

			public Edge(int start, int end, int triangleIndex)
			{
				Start = start;
				End = end;
				TriangleIndex = triangleIndex;
			}
		}

		public static List<Edge> GetEdges(int[] meshTriangleIndexes, Vector3[] vertices)
		{
			List<Edge> result = new List<Edge>();
			// Reads indexes in groups of three, so the array length must be a multiple of 3.
			for (int i = 0; i < meshTriangleIndexes.Length; i += 3)
			{
				int vIndex1 = FindSameVerticesIndex(meshTriangleIndexes[i], vertices);
				int vIndex2 = FindSameVerticesIndex(meshTriangleIndexes[i + 1], vertices);
				int vIndex3 = FindSameVerticesIndex(meshTriangleIndexes[i + 2], vertices);

				result.Add(new Edge(vIndex1, vIndex2, i));
				result.Add(new Edge(vIndex2, vIndex3, i));
				result.Add(new Edge(vIndex3, vIndex1, i));
			}

			return result;
		}

		/// <summary>
		/// Example: a quad made of triangles (0,1,2) and (0,2,3) has the edges (2,0) and (0,2).
		/// Both cancel, leaving the 4 outer edges. The search is quadratic in the edge count.
		/// </summary>
		public static List<Edge> FindBoundary(this List<Edge> edges)
		{
			for (int i = edges.Count - 1; i > 0; i--)
			{
				for (int n = i - 1; n >= 0; n--)
				{
					Edge edgeI = edges[i];
					if (edgeI.Start == edges[n].End)
					{
						Edge edgeI1 = edges[i];
						if (edgeI1.End == edges[n].Start)
						{
							// Index i is removed before n because n < i, so n's position is still
							// valid. Then i-- together with the loop's own decrement moves on to
							// the element that was at i-1.
							edges.RemoveAt(i);
							edges.RemoveAt(n);
							i--;
							break;
						}
					}
				}
			}

			return edges;
		}

		public static List<Edge> SortEdges(this List<Edge> edges)
		{
			// Each pass moves the successor of edge i into slot i+1. The last two slots then
			// settle without their own pass.
			for (int i = 0; i < edges.Count - 2; i++)
			{
				Edge edgeI = edges[i];
				for (int j = i + 1; j < edges.Count; j++)
				{
					Edge edgeJ = edges[j];
					if (edgeI.End == edgeJ.Start)
					{
						if (j == i + 1)
						{
							break;
						}

						edges[j] = edges[i + 1];
						edges[i + 1] = edgeJ;
						break;
					}
				}
			}

			return edges;
		}

		public static List<Edge> MergeEdges(this List<Edge> edges, Vector3[] vertices)
		{
			List<Edge> result = new List<Edge>();

			for (int i = 0; i < edges.Count; i++)
			{
				Edge edgeI = edges[i];
				Vector3 dir1 = vertices[edgeI.End] - vertices[edgeI.Start];
				if (i == edges.Count - 1)
				{
					result.Add(edgeI);
					continue;
				}

				for (int j = i + 1; j < edges.Count; j++)
				{
					Edge edgeJ = edges[j];
					Vector3 dir2 = vertices[edgeJ.End] - vertices[edgeJ.Start];
					// Unity's Vector3 == allows a tiny tolerance, so nearly collinear edges of the
					// same direction merge.
					if (edgeI.End == edgeJ.Start && dir1.normalized == dir2.normalized)
					{
						edgeI.End = edgeJ.End;
						// Example: (0,1) then (1,2) along one line become (0,2). Advancing i skips
						// the absorbed edge in the outer loop.
						i++;
					}
					else
					{
						break;
					}
				}

				result.Add(edgeI);
			}

			// Handles the wrap-around case. If the last edge runs straight into the first, both
			// are joined into a single edge stored at index 0.
			if (result.Count > 1)
			{
				Edge lastEdge = result[result.Count - 1];
				Edge firstEdge = result[0];
				if (lastEdge.End == firstEdge.Start)
				{
					Vector3 dir = vertices[lastEdge.End] - vertices[lastEdge.Start];
					if (dir.normalized == (vertices[firstEdge.End] - vertices[firstEdge.Start]).normalized)
					{
						lastEdge.End = firstEdge.End;
						result[0] = lastEdge;
						result.RemoveAt(result.Count - 1);
					}
				}
			}

			return result;
		}

		private static int FindSameVerticesIndex(int currentIndex, Vector3[] vertices)
		{
			// Vector3.Equals compares components exactly, unlike ==, so only identical positions
			// are treated as the same vertex.
			Vector3 current = vertices[currentIndex];
			for (int i = 0; i < vertices.Length; i++)
			{
				if (vertices[i].Equals(current))
				{
					return i;
				}
			}

			return currentIndex;
		}
	}
}
