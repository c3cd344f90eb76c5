/*
 * Stores a drawn route across cube faces. Each point is kept in world space for drawing and
 * serialization, and again in face-local space inside a FacePath run for its face. A new run
 * starts whenever the face changes, so one face can appear in several runs, and Rank ties each
 * local point to its index in the world list. Finalize records ink wells at the start and end of
 * the path. GetClosestPoint and GetNextPoint then walk the runs like a cursor.
 */
using System;
using System.Collections;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using X3D;

namespace InkWars
{
	public class UnitPath : enDisposableObject, enIDeviceObject, enISerializable
	{
		/// <summary>
		/// Cursor into the path. PathIdx selects the run, PointIdx the point within that run, and
		/// PointRank the point's index in the whole path.
		/// </summary>
		public class Point
		{
			public Point Clone()
			{
				Point p = new Point();
				p.PathIdx = PathIdx;
				p.PointIdx = PointIdx;
				p.PointRank = PointRank;
				p.Vector3 = Vector3;
				p.Face = Face;
				return p;
			}
			public int PathIdx = 0;
			public int PointIdx = 0;
			public int PointRank = 0;
			public Vector3 Vector3;
			public CubeFace Face;
		}
		public UnitPath(InkColor color)
		{
			this.color = color;
			RestoreDeviceObject(X3D.enGameForm.Device);
		}

		public void AddPoint(CubeFace face, Vector3 point)
		{
			if(finalized == true)
				throw new Exception("Attempting to add point to finalized path");
			
			// Faces are compared by reference. Returning to a face after leaving it opens a new
			// run instead of appending to the earlier one.
			if(lastFacePath == null || ReferenceEquals(lastFacePath.Face, face) == false)
			{
				// create a new FacePath
				lastFacePath = new FacePath(face);
				path.Add(lastFacePath);
			}

			points.Add(point);
			// Only the local copy feeds GetClosestPoint and the ink well tests; the world copy in
			// points is kept as given.
			point = Vector3.TransformCoordinate(point, face.InvFaceToWorldTransform);
			// keep the point just above the facesurface
			point.Y = 0.02f;
			lastFacePath.Points.Add(new PointEntry(point, points.Count - 1));
			// Marks the vertex buffer for a rewrite on the next Render.
			needLock = true;
		}

		/// <summary>
		/// Does nothing for an invalid path. Otherwise the nearest well on the first face becomes
		/// the starting well only if it contains the first point, and the last point is treated the
		/// same way on the last face.
		/// </summary>
		public void Finalize()
		{
			if(IsValid == true)
			{
				FacePath firstFacePath = (FacePath)path[0];
				ArrayList wells = firstFacePath.Face.GetInkWells();
				if(wells.Count > 0)
				{
					Vector3 first = ((PointEntry)firstFacePath.Points[0]).Vector3;
					DistanceComparer.Sort(wells, first);
					if(((InkWell)wells[0]).ContainsPoint(first))
						startingInkWell = (InkWell)wells[0];
				}

				FacePath lastFacePath = (FacePath)path[path.Count-1];
				wells = lastFacePath.Face.GetInkWells();
				if(wells.Count > 0)
				{
					Vector3 last = ((PointEntry)lastFacePath.Points[lastFacePath.Points.Count-1]).Vector3;
					DistanceComparer.Sort(wells, last);
					if(((InkWell)wells[0]).ContainsPoint(last))
						endingInkWell = (InkWell)wells[0];
				}
			}
		}
		public bool StartsOnInkWell
		{
			get
			{
				return startingInkWell != null;
			}
		}
		public InkWell StartingInkWell
		{
			get
			{
				return startingInkWell;
			}
		}
		public bool EndsOnInkWell
		{
			get
			{
				return endingInkWell != null;
			}
		}
		public InkWell EndingInkWell
		{
			get
			{
				return endingInkWell;
			}
		}
		public bool IsValid
		{
			get
			{
				// The first run must hold at least two points. A stroke whose first point is alone
				// on its face before it crosses to another face is invalid, however long it is.
				return path.Count > 0 && ((FacePath)path[0]).Points.Count > 1;
			}
		}
		/// <summary>
		///  given the point in 3D space on the specified face
		///  find the closest point on the path.
		/// </summary>
		/// <returns>Returns null if the path does not touch the given face.</returns>
		public Point GetClosestPoint(CubeFace face, Vector3 point)
		{
			// Only the first run on the face is searched; later runs on the same face are ignored.
			// point is compared with face-local copies.
			Point result = new Point();
			while(result.PathIdx < path.Count && ((FacePath)path[result.PathIdx]).Face.ID != face.ID)
				result.PathIdx++;
			if(result.PathIdx >= path.Count)	// face not found
				return null;
			FacePath facePath = (FacePath)path[result.PathIdx];
			PointEntry pointEntry = (PointEntry)facePath.Points[0];
			int j = 0;
			float minDistSq = (point - pointEntry.Vector3).LengthSq();
			for(int i = 1; i < facePath.Points.Count; i++)
			{
				PointEntry pe = (PointEntry)facePath.Points[i];
				float distSq = (point - pe.Vector3).LengthSq();
				if(distSq < minDistSq)
				{
					j = i;
					minDistSq = distSq;
					pointEntry = pe;
				}
			}
			result.PointIdx = j;
			result.Vector3 = pointEntry.Vector3;
			result.PointRank = pointEntry.Rank;
			result.Face = facePath.Face;
			return result;
		}

		// returns the next point along the path
		public Point GetNextPoint(Point point)
		{
			// advance to the next point
			if(++point.PointIdx >= ((FacePath)path[point.PathIdx]).Points.Count)
			{
				// Moves the given Point in place. Past the end of a run it jumps to the first
				// point of the next run. Past the last run it returns null and leaves PathIdx past
				// the end.
				if(++point.PathIdx >= path.Count)
					return null;
				point.PointIdx = 0;
			}
			PointEntry pointEntry = (PointEntry)((FacePath)path[point.PathIdx]).Points[point.PointIdx];
			point.Vector3 = pointEntry.Vector3;
			point.PointRank = pointEntry.Rank;
			point.Face = ((FacePath)path[point.PathIdx]).Face;
			return point;
		}
		public bool Update()
		{
			return false;
		}
		public void Render()
		{
			// A line strip needs two points at least
			if(points.Count < 2)
				return;
			Device device = X3D.enGameForm.Device.D3DDevice;
			// Grows the buffer the same way as the stroke buffer: by at least 100 vertices.
			if(points.Count > maxVertices)
			{
				X3D.enHelpers.SafeDispose(vb);
				maxVertices += Math.Max(100, points.Count - maxVertices);
				RestoreDeviceObject(X3D.enGameForm.Device);
			}
			// needLock also forces an upload after RestoreDeviceObject, because a recreated buffer
			// starts empty.
			if(needLock == true || points.Count > numVertices)
			{
				CustomVertex.PositionColored[] vertices = (CustomVertex.PositionColored[])vb.Lock(0, LockFlags.Discard);
				try
				{
					for(int i = 0; i < points.Count; i++)
					{
						vertices[i].Position = (Vector3)points[i];
						vertices[i].Color = InkWell.ColorMap[(int)color];
					}
				}
				finally
				{
					vb.Unlock();
				}
				numVertices = points.Count;
				needLock = false;
			}
			device.VertexFormat = CustomVertex.PositionColored.Format;
			device.SetStreamSource(0, vb, 0);
			device.SetTexture(0, null);

			device.Transform.World = Matrix.Identity;
			device.Transform.View  = X3D.enGameForm.Device.CurrentContext.Camera.CombinedMatrix;
			device.DrawPrimitives(PrimitiveType.LineStrip, 0, numVertices-1);
		}

		public bool TouchesFace(CubeFace face)
		{
			for(int i = 0; i < path.Count; i++)
			{
				FacePath facePath = (FacePath)path[i];
				if(facePath.Face.ID == face.ID)
					return true;
			}
			return false;
		}
		public void InitializeDeviceObject(enDevice device)
		{
		}

		public void RestoreDeviceObject(enDevice device)
		{
			vb = new VertexBuffer(typeof(CustomVertex.PositionColored), maxVertices, device.D3DDevice, 
				Usage.Dynamic | Usage.WriteOnly, CustomVertex.PositionColored.Format, Pool.Default);
			needLock = true;
		}

		public void InvalidateDeviceObject(enDevice device)
		{
			enHelpers.SafeDispose(vb);
			vb = null;
		}

		public void DeleteDeviceObject(enDevice device)
		{
		}
			
		public virtual uint CalculateSize()
		{
			// Each point takes one face ID byte plus three 4-byte floats, so 10 points need 4 +
			// 10*13 = 134 bytes.
			uint size = 4; // number of points
			uint pointSize = 1 + 12;
			size += (uint)points.Count*pointSize;
			return size;
		}
		public virtual uint WriteToBuffer(ref IntPtr buffer)
		{
			uint ret = enHelpers.Serialize(ref buffer, points.Count);
			int i = 0;
			int j = 0;
			int pointsProcessed = 0;
			for(; i < points.Count; i++)
			{
				// j follows the run that point i belongs to and advances when that run's count is
				// used up. This relies on points and the runs holding the same points in the same
				// order.
				FacePath facePath = (FacePath)path[j];
				ret += enHelpers.Serialize(ref buffer, (byte)facePath.Face.ID);
				Vector3 v = (Vector3)points[i];
				ret += enHelpers.Serialize(ref buffer, v.X);
				ret += enHelpers.Serialize(ref buffer, v.Y);
				ret += enHelpers.Serialize(ref buffer, v.Z);
				if(++pointsProcessed >= facePath.Points.Count)
				{
					j++;
					pointsProcessed = 0;
				}
			}
			return ret;
		}
		public virtual uint ReadFromBuffer(ref IntPtr buffer)
		{
			int numPoints = 0;
			uint read = enHelpers.Deserialize(ref buffer, ref numPoints);
			for(int i = 0; i < numPoints; i++)
			{
				byte faceID = 0;
				float x = 0, y = 0, z = 0;
				read += enHelpers.Deserialize(ref buffer, ref faceID);
				read += enHelpers.Deserialize(ref buffer, ref x);
				read += enHelpers.Deserialize(ref buffer, ref y);
				read += enHelpers.Deserialize(ref buffer, ref z);
				if(faceID >= World.NUM_FACES)
					throw new Exception("Invalid face ID in path data");
				// Feeding the world points back through AddPoint rebuilds the runs and local
				// copies. Finalize then restores the ink well links.
				AddPoint(World.Instance.Faces[faceID], new Vector3(x, y, z));
			}
			Finalize();
			return read;
		}

		/// <summary>
		/// Releases the vertex buffer through InvalidateDeviceObject.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				InvalidateDeviceObject(X3D.enGameForm.Device);
				DeleteDeviceObject(X3D.enGameForm.Device);
			}
			base.Dispose( disposing );
		}

		class PointEntry
		{
			public Vector3 Vector3;
			public int Rank;
			public PointEntry(Vector3 point, int rank)
			{
				Vector3 = point;
				Rank = rank;
			}
		}
		class FacePath
		{
			public CubeFace Face = null;
			public ArrayList Points = new ArrayList(50);
			public FacePath(CubeFace face)
			{
				Face = face;
			}
		}
		InkColor color;
		ArrayList path = new ArrayList(3);
		FacePath lastFacePath = null;
		ArrayList points = new ArrayList(200);
		/// <summary>
		/// Capacity of vb in vertices; it only grows.
		/// </summary>
		int maxVertices = 200;
		/// <summary>
		/// Count of points last uploaded to vb.
		/// </summary>
		int numVertices = 0;
		VertexBuffer vb = null;
		bool needLock = true;
		bool finalized = false;
		InkWell startingInkWell = null;
		InkWell endingInkWell = null;
	}
}
