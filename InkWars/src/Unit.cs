using System;
using System.Collections;
using X3D;
using Microsoft.DirectX;

namespace InkWars
{
	/// <summary>
	/// Summary description for Unit.
	/// </summary>
	public abstract class Unit : WorldObject
	{
		/// <summary>
		/// The distance values here are squared, so they are compared with LengthSq without a
		/// square root. For example, 6.25 is 2.5², 9 is 3², and 400 is 20².
		/// </summary>
		public const float CLOSE_ENOUGH_FOR_PATHS_SQUARED = 1;
		public const float MIN_DISTANCE_SQ = 6.25f;
		public const float MAX_DISTANCE_SQ = 9;
		public const float DISTANCE_SQ_FOR_PATH_LEADER = 400;

		/// <summary>
		/// Indexed by InkColor value, so the order must match the enum.
		/// </summary>
		public static readonly UnitType[] InkColorToTypeMap = new UnitType[] {
																 UnitType.Pirate,	// InkColor.RED
																 UnitType.Robot,	// InkColor.BLUE
																 UnitType.Ninja,	// InkColor.GREEN
																 UnitType.Zombie	// InkColor.YELLOW
															 };
		/// <summary>
		/// Indexed by UnitType value, so it is the reverse of InkColorToTypeMap and the two must be
		/// changed together.
		/// </summary>
		public static readonly InkColor[] TypeToInkColorMap = new InkColor[] {
																 InkColor.Red,
																 InkColor.Blue,
																 InkColor.Green,
																 InkColor.Yellow
															 };

		// The state in which an enemy ninja can be seen and attacked (the attack state, see AttackState.Update)
		public enum UnitState : int { GoToPosition = 2 }

		// Our unit type (e.g. Pirate, Ninja, Zombie)
		private UnitType type;
		
		// Animations
		protected enMotion walkMotion = null;
		protected enMotion attackMotion = null;
		protected enMotion specialAttackMotion = null;

		// Sounds
		protected enSound attackSound = null;
		protected enSound idleSound = null;
		public    enSound dieSound = null;

		// Rotation of the model
		public Matrix RotationMatrix = Matrix.RotationY(0);

		// The unit we are currently attacking
		public Unit CurrentTarget = null;
		
		// Whether the unit is on the path right now
		public bool OnThePath = false;

		/// <summary>
		/// Cached result; valid only for the frame in lastFrameTearGasCalculated.
		/// </summary>
		private bool isAffectedByTearGas = false;

		// Nearby entities
		ArrayList nearbyInkWells = null;
		/// <summary>
		/// MaxValue stands for never calculated, so the first read in any frame recalculates.
		/// </summary>
		uint lastFrameNIWCalculated = UInt32.MaxValue;
		ArrayList nearbyFriendlyUnits = null;
		uint lastFrameNFUCalculated = UInt32.MaxValue;
		Unit pathLeader = null;
		UnitPath.Point closestPathPoint = null;

		// To avoid doing calculations repeatedly every time frame
		uint lastFrameTearGasCalculated = UInt32.MaxValue;

		// Constructors
		protected Unit(Player owner, UnitType type, enModel model, enStateMachine stateMachine) : base(
			stateMachine, new enModelInstance(model, enGameForm.CurrentGameMode.CurrentTime))
		{
			// Hit points start full, taken from the unit definition for this type.
			Owner = owner;
			this.type = type;
			HitPoints = MaxHitPoints = UnitDefinition.Definitions[(int) type].MaxHitPoints;
		}
		
		/// <summary>
		/// This overload takes an explicit id from the caller; the other overload does not pass one
		/// to the base constructor.
		/// </summary>
		protected Unit(int id, Player owner, UnitType type, enModel model, enStateMachine stateMachine) : base(
			id, stateMachine, new enModelInstance(model, enGameForm.CurrentGameMode.CurrentTime))
		{
			Owner = owner;
			this.type = type;
			HitPoints = MaxHitPoints = UnitDefinition.Definitions[(int) type].MaxHitPoints;
		}
		
		// Gets the type of this unit
		public UnitType Type
		{
			get {return type;}
		}

		// Sounds
		public enSound AttackSound
		{
			get {return attackSound;}
		}
		public enSound IdleSound
		{
			get {return idleSound;}
		}
		
		// The color of this unit, calculated from its type
		public InkColor Color 
		{
			// Assumes UnitType values 0 to 3 match the order of the map; UnitType.All or any later
			// value would go out of range.
			get {return TypeToInkColorMap[(int) Type];}
		}
		
		// Updates the state of the unit - position, velocity
		public override void Update()
		{
			// Position moves by Velocity once per update, so velocity is a distance per update,
			// not per second.
			UpdateOwnerTagRotation();

			// Change our position
			Position += Velocity;
			
			// Move the model
			ModelInstance.WorldTransform = Matrix.Multiply(
				Matrix.Multiply(
					RotationMatrix,
					Matrix.Translation(Position.X, ModelInstance.Model.OriginHeight, Position.Z)),
				CubeFace.FaceToWorldTransform);
		}

		// If this unit is a ninja or robot and there's tear gas near it, it's affected by tear gas!  
		// Oh noes!
		public bool IsAffectedByTearGas
		{
			get
			{
				// Worked out at most once per frame and then cached.
				if (lastFrameTearGasCalculated != enGameForm.CurrentGameMode.FrameNumber)
				{
					isAffectedByTearGas = false;
					// Only ninjas and robots are affected; every other type is always false.
					if (Type == UnitType.Ninja || Type == UnitType.Robot)
					{
						ArrayList gasClouds = CubeFace.GetGasClouds();
						for (int i=0; i<gasClouds.Count; i++)
						{
							float distanceSq = (((TearGasParticleSystem) gasClouds[i]).Center - Position).LengthSq();
							
							// If this unit is within the gas cloud, then it's affected
							if (distanceSq < GameSettings.Instance.GetTearGasCloudRadiusSq())
							{
								isAffectedByTearGas = true;
								break;
							}
						}
					}
				
					lastFrameTearGasCalculated = enGameForm.CurrentGameMode.FrameNumber;
				}

				return isAffectedByTearGas;
			}
		}

		// Finds the nearby ink wells (the ones closest to us).  This will change later,
		// because it's calculated by brute force - checking every ink well on this cube face
		public ArrayList NearbyInkWells
		{
			get 
			{
				// Recalculated at most once per frame. Callers get the shared cached list, sorted
				// nearest first.
				UpdateNearbyInkWells();
				return nearbyInkWells;
			}
		}

		// Finds the nearby friendly units (the ones closest to us).  This will change later,
		// because it's calculated by brute force - checking every nearby unit
		public ArrayList NearbyFriendlyUnits
		{
			get 
			{
				UpdateNearbyFriendlyUnits();
				return nearbyFriendlyUnits;
			}
		}

		// The nearby unit that I should be following
		public Unit PathLeader
		{
			get 
			{
				// Reading the path leader may run the once-per-frame update of nearby friends.
				UpdateNearbyFriendlyUnits();
				return pathLeader;
			}
		}

		// Wether we have a path leader
		public bool HasPathLeader 
		{
			get
			{
				UpdateNearbyFriendlyUnits();
				return pathLeader != null;
			}
		}

		// The path point closest to me
		public UnitPath.Point ClosestPathPoint 
		{
			get 
			{
				UpdateNearbyFriendlyUnits();
				return closestPathPoint;
			}
		}

		// Determine whether the specified unit is higher priority than this one
		public bool IsHigherPriority(Unit other)
		{
			// If they are doing the same thing...need to decide which should execute its command first.
			// In this case, the one closest to the next path point wins.
			if (Type == other.Type)
			{
				// Among units of the same type, being on the path counts first, then the higher
				// point rank, then nearness to this unit's own path point, then the lower ID. If
				// exactly one of the two has a PathPoint, neither wins.
				if (OnThePath && !other.OnThePath)
					return true;
				else if (!OnThePath && other.OnThePath)
					return false;
				else if (PathPoint != null && other.PathPoint != null)
				{
					if (PathPoint.PointRank > other.PathPoint.PointRank)
						return true;
					else if (PathPoint.PointRank == other.PathPoint.PointRank)
					{
						// Both distances are measured to this unit's PathPoint, not to the other
						// unit's.
						float distanceSq = (Position - PathPoint.Vector3).LengthSq();
						float otherDistanceSq = (other.Position - PathPoint.Vector3).LengthSq();
						if (distanceSq < otherDistanceSq)
							return true;
						else if (distanceSq == otherDistanceSq && ID < other.ID)
							return true;
					}
				}
				else
					return ID < other.ID;
			}
			else
			{
				// Between different types, a busy unit beats an idle one. After that the more
				// recent command wins, and then the lower ID.
				if (StateMachineState.CurrentState != UnitStateMachineState.IDLE &&
					other.StateMachineState.CurrentState == UnitStateMachineState.IDLE)
					return true;
				else if (StateMachineState.CurrentState == UnitStateMachineState.IDLE &&
					other.StateMachineState.CurrentState != UnitStateMachineState.IDLE)
					return false;
				else if (LastCommandStartTime > other.LastCommandStartTime)
					return true;
				else if (LastCommandStartTime == other.LastCommandStartTime)
					return ID < other.ID;
			}

			// If there is a tie with no deciding rule, this unit has no priority.
			return false;
		}

		// The specialized behaviors of the unit types are handled by states, so this retrieves the 
		// appropriate state based on the unit's type
		public abstract override void SetStateMachineState(enStateMachineState state);
		
		// Motions
		public enMotion WalkMotion {get {return walkMotion;}}
		public enMotion AttackMotion {get {return attackMotion;}}
		public enMotion SpecialAttackMotion {get {return specialAttackMotion;}}

		// Updates the list of nearby ink wells
		private void UpdateNearbyInkWells()
		{
			// Only update once per frame, and only do calculations if we aren't paused
			if (lastFrameNIWCalculated != enGameForm.CurrentGameMode.FrameNumber)
			{
				// Every ink well on the face is sorted by distance; there is no cutoff for
				// distance.
				nearbyInkWells = CubeFace.GetInkWells();
				DistanceComparer.Sort(nearbyInkWells, Position);

				lastFrameNIWCalculated = enGameForm.CurrentGameMode.FrameNumber;
			}
		}
		
		// Updates the list of nearby friendly units
		private void UpdateNearbyFriendlyUnits()
		{
			// Only update once per frame, and only do calculations if we aren't paused
			if (lastFrameNFUCalculated != enGameForm.CurrentGameMode.FrameNumber)
			{
				// The list is sorted by distance, so the leader search below can stop once units
				// get too far away.
				nearbyFriendlyUnits = CubeFace.GetAllUnitsForPlayer(Owner, UnitType.All);
				DistanceComparer.Sort(nearbyFriendlyUnits, Position);

				lastFrameNFUCalculated = enGameForm.CurrentGameMode.FrameNumber;

				// Find the friendly unit to follow.
				// If there is another unit within 20 units, that is doing the same thing and is closer to the 
				// next target than you are, then follow it
				pathLeader = null;
				// Only units that have left the path but still have a path point look for a
				// leader. Everyone else keeps a null leader.
				if (!OnThePath && PathPoint != null)
				{
					// Assumes CurrentCommand is a MoveCommand whenever PathPoint is set.
					closestPathPoint = ((MoveCommand) CurrentCommand).Path.GetClosestPoint(CubeFace, Position);
					bool followableSameState = false;
					for (int i=0; i<nearbyFriendlyUnits.Count; i++)
					{
						Unit other = (Unit) nearbyFriendlyUnits[i];
						// Only units carrying out the very same command object can lead.
						if (!object.ReferenceEquals(other, this) &&
							object.ReferenceEquals(CurrentCommand, other.CurrentCommand))
						{
							// The list is sorted, so once one unit is beyond 20 (400 squared) all
							// the rest are too, and the search stops. DistanceSq is assumed to
							// come from the sort above.
							if (other.DistanceSq > DISTANCE_SQ_FOR_PATH_LEADER)
								return;

							// Are we in range of following, heading for the same pathpoint?
							// Also the guy has to be on the path - cuban ninjas got lost if they
							// tried to follow a head cuban ninja who had gotten hung up on an ink well
							// that he was attacking while the other ninja went past it.
							if (other.DistanceSq <= MAX_DISTANCE_SQ && !followableSameState)
							{
								// If the other unit is closer to the target, follow it.
								if ((other.Position - PathPoint.Vector3).LengthSq() < 
									(Position - PathPoint.Vector3).LengthSq())
									followableSameState = true;
							}

							// A leader has to be on the path, so a stuck unit can't lead others
							// off it.
							if (other.OnThePath)
							{
								// The other unit's closest point is only kept while it is off the
								// path, so it is found again on the shared command's path.
								other.closestPathPoint = ((MoveCommand) CurrentCommand).Path.GetClosestPoint(other.CubeFace, other.Position);
								// Skip units that are not ahead of us on the path
								if (other.closestPathPoint.PointRank < closestPathPoint.PointRank)
									continue;
								// At the same rank, the other unit has to be strictly closer to
								// its closest point, or it doesn't count as ahead.
								if (other.closestPathPoint.PointRank == closestPathPoint.PointRank &&
									!((other.closestPathPoint.Vector3 - other.Position).LengthSq() <
									(closestPathPoint.Vector3 - Position).LengthSq()))
									continue;

								// Only follow it if it's close and ahead of us; otherwise stop looking
								if (!followableSameState)
									break;

								// The first suitable unit ahead becomes the leader, and the search
								// stops.
								pathLeader = other;
								return;
							}
						}
					}
				}
			}
		}
	}
}
