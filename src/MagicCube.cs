/*
 * Builds a cube-shaped grid of size³ segment copies as children of this object. For each segment
 * it samples the blend-shape vertex deltas of the deform mesh nearest its grid point and caches
 * them. Each frame, Update moves every segment between its grid point and that point plus the
 * selected shape's delta, following a sine wave.
 */
using UnityEngine;

/// <summary>
/// Transforms a sphere mesh into a cube using only transforms.
/// 
/// Uses: sphere mesh
/// 
/// Type: Hybrid
/// 
/// Reason: Should be modified with propper code and external 
/// mesh generation. Not usefull for levels at the moment.
/// </summary>
public sealed class MagicCube : MonoBehaviour
{
	/// <summary>
	/// Per-segment cache holding the child transform, the unscaled grid offset in -1..1 and one
	/// interpolated delta per blend shape.
	/// </summary>
	private struct SegmentInfo
	{
		public Transform transform;
		public Vector3 defaultOffset;
		public Vector3[] shapeKeyOffsets;

		public SegmentInfo(Transform transform, Vector3 defaultOffset, Vector3[] shapeKeyOffsets)
		{
			this.transform = transform;
			this.defaultOffset = defaultOffset;
			this.shapeKeyOffsets = shapeKeyOffsets;
		}
	}

	[SerializeField]
	private GameObject segment;
	[SerializeField]
	private Mesh deform;
	[SerializeField]
	private byte size = 5;
	[SerializeField]
	private int shapeKeyIndex;

	SegmentInfo[,,] segments;

	/// <summary>
	/// Maps each index 0..size-1 linearly onto -1..1; with size 5, index 0 gives (0-5+1)/4 = -1,
	/// index 2 gives 0 and index 4 gives 1.
	/// </summary>
	private Vector3 GetOffset(byte ix, byte iy, byte iz)
	{
		return new Vector3(
			ix * 2 - (float)size + 1,
			iy * 2 - (float)size + 1,
			iz * 2 - (float)size + 1)
			/ (size - 1);
	}

	private void Awake()
	{
		segments = new SegmentInfo[size, size, size];
		// Reads frame 0 of every blend shape's vertex deltas once, so the per-segment loop below
		// can index them by vertex.
		var shapeKeyData = new Vector3[deform.blendShapeCount][];
		for (int i = 0; i < deform.blendShapeCount; i++)
		{
			var vertexData = new Vector3[deform.vertexCount];
			deform.GetBlendShapeFrameVertices(i, 0, vertexData, null, null);
			shapeKeyData[i] = vertexData;
		}
		for (byte ix = 0; ix < size; ix++)
		{
			for (byte iy = 0; iy < size; iy++)
			{
				for (byte iz = 0; iz < size; iz++)
				{
					var cube = Instantiate(segment);
					cube.transform.SetParent(transform);
					Vector3 offset = GetOffset(ix, iy, iz);
					// Halving makes the grid span -0.5..0.5 locally, and the scale is half the
					// spacing between neighbours; with size 5 the spacing is 0.25 and the scale is
					// 0.125.
					cube.transform.localPosition = offset / 2;
					cube.transform.localRotation = Quaternion.identity;
					cube.transform.localScale = Vector3.one / (size - 1) / 2;
					// The unhalved offset is the query point; each shape's delta is lerped between
					// the closest and second-closest vertex by the returned ratio.
					var closestLogic = PointGroup.Make(deform.vertices).ComputeNearestIndices(offset);
					Vector3[] shapeKeyOffsets = new Vector3[deform.blendShapeCount];
					for (int i = 0; i < deform.blendShapeCount; i++)
					{
						var shapeKeyVertices = shapeKeyData[i];
						shapeKeyOffsets[i] = Vector3.Lerp(
							shapeKeyVertices[closestLogic.closest],
							shapeKeyVertices[closestLogic.secondClosest],
							closestLogic.ratio);
					}
					segments[ix, iy, iz] = new SegmentInfo(cube.transform, offset, shapeKeyOffsets);
				}
			}
		}
	}

	private void Update()
	{
		for (byte ix = 0; ix < size; ix++)
		{
			for (byte iy = 0; iy < size; iy++)
			{
				for (byte iz = 0; iz < size; iz++)
				{
					var seg = segments[ix, iy, iz];
					// (1 + sin t) / 2 swings between 0 and 1, so the segment oscillates from its
					// grid point to grid point plus delta; the outer halving matches Awake's
					// layout, and shapeKeyIndex must be below the blend shape count.
					seg.transform.localPosition = (seg.defaultOffset + 
						seg.shapeKeyOffsets[shapeKeyIndex] * (1 + Mathf.Sin(Time.time)) / 2) / 2;
				}
			}
		}
	}
}
