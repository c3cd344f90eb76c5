/*
 * Builds and draws the cube the game is played on, and shares it through Instance, which the
 * constructor sets. Construction loads the cube model and its Idle motion into a one-element
 * instance list and builds the six CubeFace objects with their planes, texture transforms and
 * textures. It also creates one command circle per ink colour and an owner tag, and fills a
 * face-adjacency table. Render lights the scene from the camera, draws the cube model and then
 * asks each visible face to draw its objects, and Dispose releases everything in turn.
 */
using System;
using System.Collections;
using X3D;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using MFile=System.IO.File;
using MPath=System.IO.Path;

namespace InkWars
{
	/// <summary>
	/// Summary description for World.
	/// </summary>
	public class World : enDisposableObject, enIDeviceObject
	{
		//===========================================================================
		//	Constants
		//===========================================================================
		/// <summary>
		/// Edge length of the cube; faces are built at plus or minus half of this, so 100 puts
		/// every face 50 units from the origin.
		/// </summary>
		public const float SIZE = 100f;
		/// <summary>
		/// This constant sizes both the faces array and each adjacency row, so face IDs run from 0
		/// to 5.
		/// </summary>
		public const int NUM_FACES = 6;
		public const float DOODLE_BIAS = 0.0005f;
		public const float COMMAND_CIRCLE_BIAS = 0.01f;
		public const float COMMAND_BIAS = 0.02f;

		//===========================================================================
		//	Singleton pattern
		//===========================================================================
		private static World instance = null;
		public static World Instance
		{
			get
			{
				return instance;
			}
		}

		//===========================================================================
		//	Member data
		//===========================================================================
		private OwnerTag ownerTag = null;
		/// <summary>
		/// Indexed by the integer value of InkColor, with one circle per colour.
		/// </summary>
		private CommandCircle[] inkWellCircles = new CommandCircle[InkWellDefinition.NUM_INK_COLORS];
		private enModel worldModel = null;
		private enModelInstance worldModelInstance = null;
		private enMotion worldMotion = null;
		/// <summary>
		/// Holds only the cube model instance, in the list form that enModel.DrawInstances takes.
		/// </summary>
		private ArrayList instances = new ArrayList(1);
		private CubeFace[] faces = new CubeFace[NUM_FACES];
		/// <summary>
		/// Row f1, column f2 says whether f2 counts as adjacent to f1. Every row has four true
		/// entries, and the diagonal is true, so a face is adjacent to itself. The table is
		/// symmetric, so argument order in AreFacesAdjacent does not matter.
		/// </summary>
		private bool[][] adjacencyMap = new bool[NUM_FACES][];

		public World()
		{
			// A World constructed later replaces this one as Instance.
			instance = this;
			
			//Register for Device Objects
			enGameForm.Instance.RegisterDeviceObject(this);

			//Load the world model
			worldModel = enGameForm.ResourceManager.CreateModel(new enModelID("Models", "Cube.mdl"));
			worldMotion = worldModel.LoadMotion("Idle");

			// A current game mode must exist, since the start time comes from its clock.
			worldModelInstance = new enModelInstance(worldModel, enGameForm.CurrentGameMode.CurrentTime);
			worldModelInstance.PlayMotion(worldMotion, enGameForm.CurrentGameMode.CurrentTime, false);
			worldModelInstance.WorldTransform = Matrix.Identity;

			instances.Add(worldModelInstance);

			//Create the 6 faces of the cube
			CreateCubeFaces();

			//Create the ink wells
			for(int i = 0; i < InkWellDefinition.NUM_INK_COLORS; ++i)
			{
				inkWellCircles[i] = new CommandCircle((InkColor)i, InkWellDefinition.Instance.ActivationRadius);
			}

			//Create owner tags
			ownerTag = new OwnerTag();

			//Create adjacency map
			//0
			adjacencyMap[0] = new bool[NUM_FACES]{true, false, false, true, true, true};
			//1
			adjacencyMap[1] = new bool[NUM_FACES]{false, true, true, false, true, true};
			//2
			adjacencyMap[2] = new bool[NUM_FACES]{false, true, true, true, true, false};
			//3
			adjacencyMap[3] = new bool[NUM_FACES]{true, false, true, true, false, true};
			//4
			adjacencyMap[4] = new bool[NUM_FACES]{true, true, true, false, true, false};
			//5
			adjacencyMap[5] = new bool[NUM_FACES]{true, true, false, true, false, true};
		}

		public CommandCircle GetInkWellCircleByColor(InkColor color)
		{
			return inkWellCircles[(int)color];
		}

		public CubeFace GetFaceByID(int id)
		{
			// id must lie in 0 to 5; any other value throws IndexOutOfRangeException.
			return faces[id];
		}

		public CubeFace[] Faces
		{
			get
			{
				return faces;
			}
		}

		public bool AreFacesAdjacent(CubeFace f1, CubeFace f2)
		{
			return adjacencyMap[f1.ID][f2.ID];
		}

		public OwnerTag OwnerTag
		{
			get 
			{ 
				return ownerTag;
			}
		}

		/// <summary>
		/// Draws all of the ink wells and flags
		/// </summary>
		public void Render()
		{
			Device device = enGameForm.Device.D3DDevice;
			enCamera cam = enGameForm.Device.CurrentContext.Camera;

			//***** Set Directional Light *****
			Vector3 lightDir = new Vector3(0.0f, 0.0f, 0.0f) - (cam.Position + cam.Up * SIZE);
			// The light runs from a point SIZE units along the camera's up vector towards the
			// origin. For a camera at (0,0,-100) with up (0,1,0), that point is (0,100,-100),
			// which gives a direction of about (0,-0.71,0.71).
			lightDir = Vector3.Normalize(lightDir);
			enGameForm.EffectPool.LightDirection = new Vector4(lightDir.X, lightDir.Y, lightDir.Z, 0f);
			enGameForm.EffectPool.LightColor = GameSettings.Instance.DirectionalLightColor;
			enGameForm.EffectPool.AmbientColor = GameSettings.Instance.AmbientLightColor;

			device.RenderState.CullMode = Cull.CounterClockwise;

			device.Transform.World = Matrix.Identity;
			device.Transform.View = enGameForm.Device.CurrentContext.Camera.CombinedMatrix;
			// The view slot takes the camera's combined matrix and the projection is identity, so
			// the whole camera transform comes from that one matrix.
			device.Transform.Projection = Matrix.Identity;

			enModel.DrawInstances(instances, enGameForm.CurrentGameMode.CurrentTime, enGameForm.CurrentGameMode.FrameNumber, null, 
				(enModel.DrawFlags.SetWorldTransforms | enModel.DrawFlags.SetDevice));

			// Render may run only while the current mode is a MultiplayerGameMode; any other mode
			// makes this cast throw.
			MultiplayerGameMode mpGameMode = (MultiplayerGameMode)enGameForm.CurrentGameMode;

			//Render faces
			for (int i = 0; i < NUM_FACES; ++i)
			{
				// Only faces flagged visible draw their objects, while the cube model above is
				// drawn regardless.
				if (faces[i].Visible)
				{
					faces[i].RenderObjects(mpGameMode);
				}
			}

		}

		//===========================================================================
		//	enIDeviceObject interface
		//===========================================================================
		#region enIDeviceObject Members

		public void InitializeDeviceObject(enDevice device)
		{
			//Nothing here yet
		}

		public void RestoreDeviceObject(enDevice device)
		{
			//Nothing here yet
		}

		public void InvalidateDeviceObject(enDevice device)
		{
			//Nothing here yet
		}

		public void DeleteDeviceObject(enDevice device)
		{
			//Nothing here yet
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				//Dispose the faces
				for(int i = 0; i < faces.Length; ++i)
				{
					// The faces are disposed before the static CubeFace.Destroy, which mirrors
					// construction, where CubeFace.Initialize runs before any face is built.
					faces[i].Dispose();
				}

				CubeFace.Destroy();

				//Release owner tag stuff
				InvalidateDeviceObject(enGameForm.Device);
				DeleteDeviceObject(enGameForm.Device);
				enHelpers.SafeDispose(ownerTag);
				ownerTag = null;

				worldModelInstance.Dispose();

				// The motion is released before the model it was loaded from.
				worldMotion.Release();
				worldModel.Release();
			}
			base.Dispose(disposing);
		}

		private void CreateCubeFaces()
		{
			// Called once before any face is constructed, with the same edge length that is passed
			// to each face.
			CubeFace.Initialize(SIZE);

			// With SIZE 100 this is 50, the distance from the origin to each face.
			float halfSide = SIZE / 2;
			Vector3 p0;
			Vector3 p1;
			Vector3 p2;
			Vector3 p3;
			// Each texture transform first moves up to +halfSide on Y and then rotates onto its
			// face. For the front face, (0,50,0) turned -90 degrees about X lands on (0,0,-50),
			// and the top face keeps the translation alone.
			Matrix textxform;
			enTexture tex;

			//Create texture transform
			textxform = Matrix.Multiply(Matrix.Translation(0, halfSide, 0), Matrix.RotationX(-(float)Math.PI / 2f));
			//Get texture
			tex = enGameForm.ResourceManager.CreateTexture(new enTextureID("Textures", "SportsCar.png", Usage.None));
			//Front (-Z)
			p0 = new Vector3(-halfSide, halfSide, -halfSide);
			p1 = new Vector3(halfSide, halfSide, -halfSide);
			p2 = new Vector3(halfSide, -halfSide, -halfSide);
			p3 = new Vector3(-halfSide, -halfSide, -halfSide);
			// The plane comes from the first three corners in the order listed, so their winding
			// decides which way its normal points.
			faces[0] = new CubeFace(0, SIZE, Plane.FromPoints(p0, p1, p2), (float)Math.PI / 2f, textxform, 0, tex);

			//Create texture transform
			textxform = Matrix.Multiply(Matrix.Translation(0, halfSide, 0), Matrix.RotationZ((float)Math.PI / 2f));
			//Get texture
			tex = enGameForm.ResourceManager.CreateTexture(new enTextureID("Textures", "BulletBike.png", Usage.None));
			//Left (-X)
			p0 = new Vector3(-halfSide, halfSide, halfSide);
			p1 = new Vector3(-halfSide, halfSide, -halfSide);
			p2 = new Vector3(-halfSide, -halfSide, -halfSide);
			p3 = new Vector3(-halfSide, -halfSide, halfSide);
			faces[1] = new CubeFace(1, SIZE, Plane.FromPoints(p0, p1, p2), (float)Math.PI / 2f, textxform, (float)Math.PI / 2, tex);

			//Create texture transform
			textxform = Matrix.Multiply(Matrix.Translation(0, halfSide, 0), Matrix.RotationX((float)Math.PI / 2f));
			//Get texture
			tex = enGameForm.ResourceManager.CreateTexture(new enTextureID("Textures", "Guitar.png", Usage.None));
			//Back (+Z)
			p0 = new Vector3(halfSide, halfSide, halfSide);
			p1 = new Vector3(-halfSide, halfSide, halfSide);
			p2 = new Vector3(-halfSide, -halfSide, halfSide);
			p3 = new Vector3(halfSide, -halfSide, halfSide);
			faces[2] = new CubeFace(2, SIZE, Plane.FromPoints(p0, p1, p2), (float)Math.PI / 2f, textxform, (float)Math.PI, tex);

			//Create texture transform
			textxform = Matrix.Multiply(Matrix.Translation(0, halfSide, 0), Matrix.RotationZ(-(float)Math.PI / 2f));
			//Get texture
			tex = enGameForm.ResourceManager.CreateTexture(new enTextureID("Textures", "Jet.png", Usage.None));
			//Right (X)
			p0 = new Vector3(halfSide, halfSide, -halfSide);
			p1 = new Vector3(halfSide, halfSide, halfSide);
			p2 = new Vector3(halfSide, -halfSide, halfSide);
			p3 = new Vector3(halfSide, -halfSide, -halfSide);
			faces[3] = new CubeFace(3, SIZE, Plane.FromPoints(p0, p1, p2), (float)Math.PI / 2f, textxform, -(float)Math.PI / 2, tex);

			//Create texture transform
			textxform = Matrix.Multiply(Matrix.Translation(0, halfSide, 0), Matrix.RotationX((float)Math.PI));
			//Get texture
			tex = enGameForm.ResourceManager.CreateTexture(new enTextureID("Textures", "MonsterTruck.png", Usage.None));
			//Bottom (-Y)
			p0 = new Vector3(-halfSide, -halfSide, -halfSide);
			p1 = new Vector3(halfSide, -halfSide, -halfSide);
			p2 = new Vector3(halfSide, -halfSide, halfSide);
			p3 = new Vector3(-halfSide, -halfSide, halfSide);
			faces[4] = new CubeFace(4, SIZE, Plane.FromPoints(p0, p1, p2), (float)Math.PI / 2f, textxform, 0, tex);

			//Create texture transform
			textxform = Matrix.Translation(0, halfSide, 0);
			tex = enGameForm.ResourceManager.CreateTexture(new enTextureID("Textures", "NinjaStars.png", Usage.None));
			//Top (Y)
			p0 = new Vector3(-halfSide, halfSide, halfSide);
			p1 = new Vector3(halfSide, halfSide, halfSide);
			p2 = new Vector3(halfSide, halfSide, -halfSide);
			p3 = new Vector3(-halfSide, halfSide, -halfSide);
			// The array index is also the ID that GetFaceByID and the adjacency table use, so
			// reordering the faces means reordering the table's rows and columns too.
			faces[5] = new CubeFace(5, SIZE, Plane.FromPoints(p0, p1, p2), (float)Math.PI / 2f, textxform, 0, tex);
		}
	}
}
