using System;
using System.Collections;
using Microsoft.DirectX;
using X3D;
using XNetwork;

namespace InkWars
{
	/// <summary>
	/// Starting objects of the faces and synchronization between host and clients
	/// </summary>
	public partial class Simulation
	{
		/// <summary>
		/// Creates the ink wells of a face, one of each color, and the starting units
		/// of the player on that face
		/// </summary>
		private void CreateStartingUnitsForPlayer(Player player, CubeFace face)
		{
			for (int i = 0; i < InkWellDefinition.NUM_INK_COLORS; i++)
			{
				// One ink well near each corner of the face
				InkWell inkWell = new InkWell((InkColor)i);
				inkWell.Position = new Vector3((i % 2 == 0) ? -30.0f : 30.0f, 0, (i < 2) ? 30.0f : -30.0f);
				face.AddInkWell(inkWell);
				inkWell.Initialize();
				scheduler.ScheduleForWorldUpdates(inkWell);
				scheduler.ScheduleForAIUpdates(inkWell);
			}

			// The units stand in one row per type around the center of the face
			int[] numUnits = new int[] { GameSettings.Instance.StartingPirates, GameSettings.Instance.StartingNinjas,
				GameSettings.Instance.StartingRobots, GameSettings.Instance.StartingZombies };
			for (int type = 0; type < numUnits.Length; type++)
			{
				for (int i = 0; i < numUnits[type]; i++)
				{
					Unit unit = player.CreateUnit((UnitType)type, -1);
					unit.Position = new Vector3(5.0f * i - 10.0f, 0, 5.0f * type - 7.5f);
					player.AddUnit(unit, face);
				}
			}
		}

		/// <summary>
		/// Every SYNC_MSG_FRAME_INTERVAL frames the clients apply the sync messages of the host,
		/// the dead objects leave the simulation, and the host sends the new units, the next
		/// NUM_OBJS_PER_SYNC_MESSAGE objects and the dead objects of these frames.
		/// </summary>
		private void Synchronize(InGameMode gameMode)
		{
			if (gameMode.FrameNumber < nextFrameToSendSyncMessage)
				return;
			nextFrameToSendSyncMessage = (int)gameMode.FrameNumber + SYNC_MSG_FRAME_INTERVAL;

			if (!gameMode.Network.IsHost)
			{
				for (SyncMessage msg = gameMode.Network.GetNextSyncMessage(); msg != null; msg = gameMode.Network.GetNextSyncMessage())
				{
					ApplySyncMessage(msg);
				}
			}

			// Dead ink wells have left already (CubeFace.RemoveInkWell)
			for (int i = 0; i < deadObjs.Count; i++)
			{
				Unit unit = deadObjs[i] as Unit;
				if (unit != null)
				{
					scheduler.UnscheduleForWorldUpdates(unit);
					scheduler.UnscheduleForAIUpdates(unit);
				}
			}

			if (gameMode.Network.IsHost)
			{
				ArrayList worldObjs = scheduler.GetWorldObjects();
				SyncMessage msg = new SyncMessage(newUnits.Count, Math.Min(NUM_OBJS_PER_SYNC_MESSAGE, worldObjs.Count), deadObjs.Count);
				for (int i = 0; i < newUnits.Count; i++)
				{
					msg.AddNewUnit((Unit)newUnits[i]);
				}

				// The objects take turns: carry on after the one sent last
				nextIdx = worldObjs.IndexOf(scheduler.GetWorldObjectByID(lastObjID)) + 1;
				for (int i = 0; i < msg.Objects.Length; i++, nextIdx++)
				{
					WorldObject obj = (WorldObject)worldObjs[nextIdx % worldObjs.Count];
					msg.AddWorldObject(obj);
					lastObjID = obj.ID;
				}

				for (int i = 0; i < deadObjs.Count; i++)
				{
					msg.AddDeadWorldObject((WorldObject)deadObjs[i]);
				}

				gameMode.Network.SendMessage(msg, enNetwork.AllPlayers);
			}

			newUnits.Clear();
			deadObjs.Clear();
		}

		/// <summary>
		/// Client side: creates the units made on the host only, corrects the objects and
		/// kills the objects that died on the host
		/// </summary>
		private void ApplySyncMessage(SyncMessage msg)
		{
			for (int i = 0; i < msg.NewUnits.Length; i++)
			{
				SyncMessage.NewUnitData data = msg.NewUnits[i];
				if (scheduler.GetWorldObjectByID(data.id) != null)
					continue;

				// Artificial players share network ID 0, so the one on the unit's face is preferred
				Player owner = null;
				for (int j = 0; j < Player.NumPlayers; j++)
				{
					if (Player.Players[j].NetworkID == data.playerNetworkID && (owner == null || Player.Players[j].StartingFace == data.faceID))
						owner = Player.Players[j];
				}

				Unit unit = owner.CreateUnit((UnitType)data.type, data.id);
				// The object IDs given out next follow the host's
				nextObjectID = Math.Max(nextObjectID, data.id + 1);
				unit.Position = new Vector3(data.x, 0, data.z);
				owner.AddUnit(unit, World.Instance.GetFaceByID(data.faceID));
			}

			for (int i = 0; i < msg.Objects.Length; i++)
			{
				SyncMessage.ObjectData data = msg.Objects[i];
				WorldObject obj = (WorldObject)scheduler.GetWorldObjectByID(data.id);
				if (obj == null || obj.IsDead)
					continue;

				obj.Position.X = data.x;
				obj.Position.Z = data.z;
				obj.HitPoints = data.hitpoints;
				if (obj.CubeFace.ID != data.faceID && obj is Unit)
				{
					obj.CubeFace.RemoveUnit((Unit)obj);
					World.Instance.GetFaceByID(data.faceID).AddUnit((Unit)obj);
				}
			}

			for (int i = 0; i < msg.DeadObjects.Length; i++)
			{
				WorldObject obj = (WorldObject)scheduler.GetWorldObjectByID(msg.DeadObjects[i]);
				if (obj == null || obj.IsDead)
					continue;

				obj.HitPoints = 0;
				AddDeadWorldObject(obj);
				if (obj is Unit)
					obj.Owner.RemoveUnit((Unit)obj);
				else
					obj.CubeFace.RemoveInkWell((InkWell)obj);
			}
		}
	}
}
