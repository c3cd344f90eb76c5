using System;
using System.Collections;
using System.IO;
using System.Text;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace X3D {
	/// <summary>
	/// Model resource; its static members hold the default effect and the scratch array shared by
	/// every model's instance drawing.
	/// </summary>
	public class enModel : enResource {
		// member variables
		// amount of allocation for instanceArray when running out of space
		private const int ALLOCATION_STEP = 200;
		private AttributeRange[]	attributeTable = null;
		private enSphere			boundingSphere;
		private enTexture[]			textures = null;
		private Material[]			materials = null;
		private IndexBuffer			indexBuffer = null;
		private Hashtable			motionTable = null;
		private float				height = 0;
		private float				originHeight = 0;
		public enMotion				DefaultMotion = null;

		// properties
		public string[] MotionNames {
			get {
				string[]	result = new string[motionTable.Count];
				int			i = 0;
				foreach (string motionName in motionTable.Keys) {
					result[i++] = motionName;
				}
				return result;
			}
		}

		// public methods

		// load a motion
		public enMotion LoadMotion(string motionName) {
			// see if the file is in the motionTable, throw exception if not
			string motionFile = (string)motionTable[motionName];
			// A name missing from motionTable comes back as null from the Hashtable, so it is
			// caught here rather than as a missing file later.
			if (motionFile == null) {
				throw new Exception("Undefined motion " + motionName);
			}
			// create a resource 
			enMotion result = enGameForm.ResourceManager.CreateMotion(new enMotionID(this, motionName,
				ResourceID.Directory, motionFile));
			// The first motion loaded becomes the default one.
			if (DefaultMotion == null) {
				DefaultMotion = result;
			}
			return result;
		}
		
		// height of model
		public float Height {
			get { return height; }
		}

		public float OriginHeight {
			get { return originHeight; }
		}

		public enSphere BoundingSphere {
			get { return boundingSphere; }
		}

		// number of subsets.
		public int NumSubsets {
			get { return textures.Length; }
		}
		
		public enTexture[] Textures {
			get { return textures; }
		}	

		public Material[] Materials {
			get { return materials; }
		}

		public IndexBuffer IndexBuffer {
			get { return indexBuffer; }
		}

		// these  are really static stuff, but hey. Loads the default effect
		// for models.
		public static bool LoadDefaultEffect {
			get { return loadDefaultEffect; }
			set { loadDefaultEffect = value; }
		}

		private static bool loadDefaultEffect = true;
		
		// this effect is used for every model
		private static enEffect defaultEffect = null;
		public static enEffect DefaultEffect {
			get { return defaultEffect; }
			set { 
				enHelpers.SafeRelease(defaultEffect); 
				// Takes a reference on the new effect after releasing the old one; setting null
				// throws on AddRef.
				defaultEffect = (enEffect)value.AddRef();
			}
		}

		// constructor
		public enModel(enModelID resID) : base(enResourceType.Model, resID) {
			// load the default effect
			if (loadDefaultEffect && defaultEffect == null) {
				// The first model built loads Model.fx once for all models.
				defaultEffect = enGameForm.ResourceManager.CreateEffect(new enEffectID("System", "Model.fx"));
				defaultEffect.Loaded += new EventHandler(OnModelEffectLoaded);
				if (defaultEffect.IsLoaded) {
					// A cached effect may already be loaded, and then Loaded would not fire for
					// it, so the handler is run here by hand.
					OnModelEffectLoaded(null, null);
				}
			}
		}

		// Model file, read with a BinaryReader (little-endian):
		//   float[4]	bounding sphere center X, Y, Z and radius
		//   float		height
		//   float		origin height (how far the model's origin sits above the ground)
		//   int		number of subsets, then per subset:
		//				int FaceStart, FaceCount, VertexStart, VertexCount (its attribute range)
		//				float[4] diffuse color and float[4] ambient color (r, g, b, a)
		//				string texture file in the Textures directory, "" for none
		//   int		number of indices, then the 16-bit indices, 3 per face
		//   int		number of motions, then per motion its name and its file in the
		//				model's directory
		// Strings are BinaryWriter strings: 7-bit encoded length, then the ASCII chars. The
		// vertices are in the motion files, a full set per key frame.
		internal override void Load(Stream stream) {
			BinaryReader reader = new BinaryReader(stream, Encoding.ASCII);
			boundingSphere = new enSphere(new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()),
				reader.ReadSingle());
			height = reader.ReadSingle();
			originHeight = reader.ReadSingle();

			int numSubsets = reader.ReadInt32();
			attributeTable = new AttributeRange[numSubsets];
			materials = new Material[numSubsets];
			textures = new enTexture[numSubsets];
			for (int i = 0; i < numSubsets; i++) {
				attributeTable[i].FaceStart = reader.ReadInt32();
				attributeTable[i].FaceCount = reader.ReadInt32();
				attributeTable[i].VertexStart = reader.ReadInt32();
				attributeTable[i].VertexCount = reader.ReadInt32();
				materials[i].DiffuseColor = new ColorValue(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(),
					reader.ReadSingle());
				materials[i].AmbientColor = new ColorValue(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(),
					reader.ReadSingle());
				string textureFile = reader.ReadString();
				if (textureFile.Length > 0) {
					textures[i] = enGameForm.ResourceManager.CreateTexture(new enTextureID("Textures", textureFile));
				}
			}

			int numIndices = reader.ReadInt32();
			indexBuffer = new IndexBuffer(typeof(short), numIndices, enGameForm.Device.D3DDevice, 0, Pool.Managed);
			short[] indices = (short[])indexBuffer.Lock(0, 0);
			try {
				for (int i = 0; i < numIndices; i++) {
					indices[i] = reader.ReadInt16();
				}
			}
			finally {
				indexBuffer.Unlock();
			}

			int numMotions = reader.ReadInt32();
			motionTable = new Hashtable(numMotions);
			for (int i = 0; i < numMotions; i++) {
				string motionName = reader.ReadString();
				motionTable[motionName] = reader.ReadString();
			}
			base.Load(stream);
		}

		internal override void Unload() {
			base.Unload();
			enHelpers.SafeRelease(textures);
			textures = null;			
			materials = null;
			enHelpers.SafeDispose(indexBuffer);
			indexBuffer = null;
			if (motionTable != null) {
				motionTable.Clear();
				motionTable = null;
			}
		}
        
		//  instances management: draw flags
		[Flags]
		public enum DrawFlags {
			SortInstances 	= 1 << 0,
			UseTexture	= 1 << 1,
			UseMaterial	= 1 << 2,
			Large		= 1 << 3,
			PreventSorting	= 1 << 4,
			SetWorldTransforms	= 1 << 5,
			SetDevice	= 1 << 6
		}

		//  instances management: draw instances
		public static void DrawInstances(ArrayList instances, float currentTime, uint currentFrame, Effect effect, DrawFlags flags) {
			Device device = enGameForm.Device.D3DDevice;
			if (effect == null) {
				effect = defaultEffect.D3DEffect;
			}
            
			// if necessary, sort based on resource (so that we set the index
			// buffer and texture once per resource, not once per instance)
			if ((flags & DrawFlags.SortInstances) > 0) {
				// Sorting groups instances of one model next to each other, so the index buffer
				// and subset state are set once per run. Without it, a model whose instances are
				// scattered is set up again for each run.
				instances.Sort();
			}

			// do some initial computation
			Vector4 cLightDir = enGameForm.EffectPool.LightDirection;
			Vector3 worldLightDir = new Vector3(cLightDir.X, cLightDir.Y, cLightDir.Z);

			// prepare the instanceArray which we may have to grow.
			int size = instances.Count;
			if (size > instanceArray.Length) {
				// Grows by whole steps past the need: with 1000 slots and 1250 instances, 1000 +
				// 200 * (250 / 200 + 1) = 1400.
				int newSize = instanceArray.Length + ALLOCATION_STEP * ((size - instanceArray.Length) / ALLOCATION_STEP + 1);
				instanceArray = new enModelInstance[newSize];
			}
			// traverse list of instances, building an array to hold 
			// all the info.
			int k = 0;
			foreach (enModelInstance instance in instances) {
				instanceArray[k++] = instance;
			}
			
			bool useTexture = (flags & DrawFlags.UseTexture) > 0;
			bool useMaterial = (flags & DrawFlags.UseMaterial) > 0;
			for (int i = 0; i < size;) {
				// we can handle several instances of a model at once.
				// Hence, j < size loop is for each instance of a model
				// should be in order if instanceArray is sorted.
				enModel currentModel = instanceArray[i].Model;
				// Only the default effect's declaration is used, even when a different effect is
				// passed in.
				device.VertexDeclaration = defaultEffect.VertexDeclaration;
				device.Indices = currentModel.indexBuffer;
				int j = i;
				// Finds the end j of the run of instances that share currentModel.
				for (; j < size && Object.ReferenceEquals(currentModel, instanceArray[j].Model); j++);
				
				for (int numSubsets = currentModel.NumSubsets, subset = 0; subset < numSubsets; subset++) {
					AttributeRange range = currentModel.attributeTable[subset];
					
					if (useMaterial) {
						Vector4 color = enGameForm.EffectPool.LightColor;
						ColorValue diffuseColor = currentModel.materials[subset].DiffuseColor;
						// Light and ambient colours are tinted by the subset's diffuse colour, and
						// the alpha comes from the material alone.
						enGameForm.EffectPool.LightAndMaterialColor = new Vector4(color.X * 
							diffuseColor.Red, color.Y * diffuseColor.Green, color.Z * diffuseColor.Blue, diffuseColor.Alpha);
						color = enGameForm.EffectPool.AmbientColor;
						enGameForm.EffectPool.AmbientAndMaterialColor = new Vector4(color.X * 
							diffuseColor.Red, color.Y * diffuseColor.Green, color.Z * diffuseColor.Blue, diffuseColor.Alpha);
					}
					else {
						enGameForm.EffectPool.LightAndMaterialColor = enGameForm.EffectPool.LightColor;
						enGameForm.EffectPool.AmbientAndMaterialColor = enGameForm.EffectPool.AmbientColor;
					}
					if (useTexture) {
						enGameForm.EffectPool.Texture1 = currentModel.Textures[subset] == null ? null :
							currentModel.Textures[subset].D3DTexture;
						// Null textures are bound as null, so the subset is drawn without a
						// texture.
						device.SetTexture(0, enGameForm.EffectPool.Texture1);
					}
					// The colours are saved so each instance's alpha change starts again from the
					// subset values and does not build up.
					Vector4 colLDirect = enGameForm.EffectPool.LightAndMaterialColor;
					Vector4 colADirect = enGameForm.EffectPool.AmbientAndMaterialColor;

					for (k = i; k < j; k++) {
						enGameForm.EffectPool.LightAndMaterialColor = colLDirect;
						enGameForm.EffectPool.AmbientAndMaterialColor = colADirect;

						// if instance has different alpha, modify
						if (instanceArray[k].AlphaMultiplier != 1.0f) {
							enGameForm.EffectPool.LightAndMaterialColor = new Vector4(colLDirect.X,
								colLDirect.Y, colLDirect.Z, colLDirect.W * instanceArray[k].AlphaMultiplier);
							enGameForm.EffectPool.AmbientAndMaterialColor = new Vector4(colADirect.X,
								colADirect.Y, colADirect.Z, colADirect.W * instanceArray[k].AlphaMultiplier);							
						}
						// transform the world's directional light, and set the appropriate
						// effect params.
						enGameForm.EffectPool.WorldViewProjection = Matrix.Multiply(instanceArray[k].WorldTransform, 
							enGameForm.Device.CurrentContext.Camera.CombinedMatrix);

                        // The world light is brought into model space with the inverse world
                        // matrix and negated so it points toward the light.
                        Vector3 dirNormalized = Vector3.TransformNormal(worldLightDir, Matrix.Invert(instanceArray[k].WorldTransform));
                        dirNormalized.Normalize();
                        enGameForm.EffectPool.LightDirInModelSpace = new Vector4(-dirNormalized.X, -dirNormalized.Y, -dirNormalized.Z, 1.0f);                                          
						
						// Instance state is updated before the draw, once for every subset, so
						// Update runs NumSubsets times per instance each call.
						instanceArray[k].Update(device, currentTime, currentFrame);

						// standard rendering loop for directx effects
						int numPasses = effect.Begin(0);
						for (int pass = 0; pass < numPasses; pass++) {
							effect.BeginPass(pass);
							device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, range.VertexStart,
								range.VertexCount, range.FaceStart * 3, range.FaceCount);
							effect.EndPass();
						}
						effect.End();
					}
				}
				i = j;
			}
		}

		/// <summary>
		/// Static and shared, so DrawInstances cannot run twice at once; slots past the current
		/// count keep stale references.
		/// </summary>
		private static enModelInstance[] instanceArray = new enModelInstance[1000];

		// this is an event handler for when the default model effect
		// has been loaded.
		private void OnModelEffectLoaded(object sender, EventArgs e) {
			// Stream 0 carries the current frame and stream 1 the next, for the tweening
			// technique; offsets 0, 12 and 24 follow float3, float3, float2.
			defaultEffect.D3DEffect.Technique = "DirLightTween";
			VertexElement[]	elems = new VertexElement[] {
				new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default,
					DeclarationUsage.Position, 0),
				new VertexElement(0, 12, DeclarationType.Float3, DeclarationMethod.Default,
					DeclarationUsage.Normal, 0),
				new VertexElement(0, 24, DeclarationType.Float2, DeclarationMethod.Default,
					DeclarationUsage.TextureCoordinate, 0),
				new VertexElement(1, 0, DeclarationType.Float3, DeclarationMethod.Default,
					DeclarationUsage.Position, 1),
				new VertexElement(1, 12, DeclarationType.Float3, DeclarationMethod.Default,
					DeclarationUsage.Normal, 1),
				new VertexElement(1, 24, DeclarationType.Float2, DeclarationMethod.Default,
					DeclarationUsage.TextureCoordinate, 1),
				VertexElement.VertexDeclarationEnd
			};
			defaultEffect.VertexDeclaration = new VertexDeclaration(enGameForm.Device.D3DDevice, elems);
		}
	}
}
