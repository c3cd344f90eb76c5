/*
 * Collects commands sent for future network frames and releases each frame's commands once every
 * active player has contributed to it. frames stays sorted by frame number, with at most one
 * FrameList per frame, and every access locks it. QueueCommandForFrame inserts into it, and
 * GetCommandsForThisFrame takes the front entry. The current game mode must be a
 * MultiplayerGameMode whenever the constructor or GetCommandsForThisFrame runs.
 */
using System;
using System.Collections;

namespace InkWars
{
	public class CommandQueue
	{
		private class FrameList
		{
			public uint NetworkFrameNumber;
			public ArrayList Commands = new ArrayList(6);
			public FrameList(uint networkFrameNumber)
			{
				NetworkFrameNumber = networkFrameNumber;
			}
		}

		public CommandQueue()
		{
			frames = new ArrayList((int)((MultiplayerGameMode)X3D.enGameForm.CurrentGameMode).CommandFrameDelay+1);
		}
		public void QueueCommandForFrame(Command command, uint networkFrame)
		{
			lock(frames)
			{
				FrameList list = null;
				int i = 0;
				// Scans for the first frame not earlier than networkFrame. With frames 5 and 7
				// queued, frame 6 gets a new list at index 1, and frame 7 reuses the existing
				// list.
				for(; i < frames.Count && ((FrameList)frames[i]).NetworkFrameNumber < networkFrame; i++);
				if(i >= frames.Count || ((FrameList)frames[i]).NetworkFrameNumber != networkFrame)
				{
					list = new FrameList(networkFrame);
					frames.Insert(i, list);
				}
				else
					list = (FrameList)frames[i];
				list.Commands.Add(command);
			}
		}
		public bool GetCommandsForThisFrame(out ArrayList commands)
		{
			commands = null;
			MultiplayerGameMode multiplayerGameMode = (MultiplayerGameMode)X3D.enGameForm.CurrentGameMode;
			// ignore the first CommandDelayFrames
			if(multiplayerGameMode.NetworkFrameNumber < multiplayerGameMode.CommandFrameDelay)
			{
				commands = new ArrayList();
				return true;
			}

			// first build list of players we have received packets from
			ArrayList playerList = new ArrayList(Player.NumPlayers);
			FrameList list = null;
			lock(frames)
			{
				// If nothing has arrived for the current frame, an empty list is put at the front,
				// so no players are counted and the method returns false.
				if(frames.Count == 0 || ((FrameList)frames[0]).NetworkFrameNumber > multiplayerGameMode.NetworkFrameNumber)
					frames.Insert(0, new FrameList(multiplayerGameMode.NetworkFrameNumber));
				list = ((FrameList)frames[0]);
				for(int i = 0; i < list.Commands.Count; i++)
				{
					Command cmd = (Command)list.Commands[i];
					if(playerList.Contains(cmd.PlayerNetworkID) == false)
						playerList.Add(cmd.PlayerNetworkID);
				}
			}

			// False means the frame stays queued and must be asked for again.
			if(playerList.Count < Player.NumActivePlayers)
				return false;
			// we have all the players and can sort the commands for execution
			lock(frames)
			{
				frames.RemoveAt(0);
				commands = list.Commands;
			}
			// Sorted outside the lock, because the list has already been removed from frames.
			CommandComparer.Sort(commands);
			return true;
		}
		ArrayList frames = null;
	}
}
