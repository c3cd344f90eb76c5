using System;
using System.Collections;
using Microsoft.DirectX;



namespace X3D
{   

    public sealed class enScheduler
    {
        class DelayedMessage
        {
            public float DeliveryTime;
            public enAIMessage Message;
            public enMessageReceiver Recipient;

            public DelayedMessage(float deliveryTime, enAIMessage msg, enMessageReceiver recipient)
            {
                DeliveryTime = deliveryTime;
                Message = msg;
                Recipient = recipient;
            }
        }

        /// <summary>
        /// Kept sorted by ascending DeliveryTime so delivery can stop at the first message still in
        /// the future.
        /// </summary>
        ArrayList messages = new ArrayList(500);
        ArrayList worldObjects = new ArrayList(500);
        ArrayList aiObjects = new ArrayList(500);

        /// <summary>
        /// Maps ID to object; Hashtable.Add throws on a duplicate ID, so IDs must be unique among
        /// scheduled world objects.
        /// </summary>
        Hashtable worldObjectTable = new Hashtable(500,1.0f);

        public enScheduler ()
        {
            // The last constructed scheduler becomes the shared Instance.
            instance = this;
        }

        static enScheduler instance = null;

        public static enScheduler Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Directly sends message to object's <see cref="enMessageReceiver.SendMessage"/>
        /// </summary>
        /// <param name="msg">The message.</param>
        /// <param name="recipient">Object to whom mesage is send.</param>
        public void SendAIMessage(enAIMessage msg, enMessageReceiver recipient)
        {
            recipient.SendMessage(msg);
        }

        /// <summary>
        /// Delays message delivery until the game time reaches the specified
        /// delivery time. Uses value from <see cref="enGameMode.TimeStep"/>
        /// to determine amout of time that has elapsed between game-logic updates.
        /// </summary>
        /// <param name="msg">The message.</param>
        /// <param name="recipient">Object to whom message is send.</param>
        /// <param name="deliveryTime">Game time of delivery.</param>
        public void SendDelayedAIMessage(enAIMessage msg, enMessageReceiver recipient,
            float deliveryTime)
        {
            // Both sender and recipient gain a reference while queued, so neither reaches zero
            // before delivery.
            msg.Sender.AddRef();
            recipient.AddRef();
            QueueMessage(new DelayedMessage(deliveryTime, msg,recipient));
        }

        /// <summary>
        /// Schedules object for update
        /// </summary>
        /// <param name="obj">World object to update.</param>
        public void ScheduleForWorldUpdates(enWorldObject obj)
        {
            // AddRef returns the same object, so the list holds it with one extra reference.
            this.worldObjects.Add(obj.AddRef());
            worldObjectTable.Add(obj.ID,obj);
        }



        /// <summary>
        /// Unschedules object for updates, object will not be updated anymore
        /// </summary>
        /// <param name="obj">World object to unschedule.</param>
        public void UnscheduleForWorldUpdates(enWorldObject obj)
        {
            // Removing an object that is not scheduled still calls Release and drops a count it
            // never gained here.
            worldObjects.Remove(obj);
            worldObjectTable.Remove(obj.ID);
            obj.Release();
        }

        /// <summary>
        /// Gets all world objects scheduled for updates.
        /// </summary>
        public ArrayList GetWorldObjects()
        {
            // Returns the live list, so callers see later scheduling changes and must not modify
            // it.
            return worldObjects;
        }

        /// <summary>
        /// Finds world object by its ID.
        /// </summary>
        /// <param name="id">ID of the object.</param>
        /// <returns>Reference to the object, null if object could not be found.</returns>
        public enWorldObject GetWorldObjectByID(int id)
        {
            return (enWorldObject)worldObjectTable[id];
        }

        /// <summary>
        /// Schedules object for AI think updates
        /// </summary>
        /// <param name="obj">AI object.</param>
        public void ScheduleForAIUpdates(enAIObject obj)
        {
            this.aiObjects.Add(obj.AddRef());
        }

        /// <summary>
        /// Unschedules object for AI updates, object will not be updated anymore.
        /// </summary>
        /// <param name="obj">AI object to unschedule.</param>
        public void UnscheduleForAIUpdates(enAIObject obj)
        {
            this.aiObjects.Remove(obj);
            obj.Release();
        }

        public void SendDelayedMessages()
        {
            // Looks one time step ahead, so a message due before the end of the coming step goes
            // out now.
            float gameTime = enGameForm.CurrentGameMode.CurrentTime
                + enGameForm.CurrentGameMode.TimeStep;

            int i=0,
            count = messages.Count;

            for (; i<count;i++)
            {
                DelayedMessage msg = (DelayedMessage)messages[i];

                // Strict check: a message timed exactly at the look-ahead time waits for a later
                // cycle.
                if (msg.DeliveryTime >= gameTime)
                {
                    break;
                }

                SendAIMessage(msg.Message, msg.Recipient);
                // The references both gained when queued are dropped on delivery.
                msg.Recipient.Release();
                msg.Message.Sender.Release();
            }

            // Removes all delivered messages at once; with count zero or nothing due, i is 0 and
            // nothing is removed.
            messages.RemoveRange(0, i );
        }

        /// <summary>
        /// Updates all  AI objects scheduled for think updates.
        /// </summary>
        public void UpdateAIObjects()
        {
            // Count is read once, so objects added during this loop are not updated until the next
            // cycle.
            for (int i=0, count= aiObjects.Count; i< count; i++)
            {
                ((enAIObject)aiObjects[i]).AIUpdate();
            }
        }

        /// <summary>
        /// Updates all world objects scheduled for game-logic updates.
        /// </summary>
        public void UpdateWorldObjects()
        {           
            // Count is read once; removing objects from inside Update shifts the list and can skip
            // or overrun entries.
            for (int i=0, count= worldObjects.Count; i< count; i++)
            {
                ((enWorldObject)worldObjects[i]).Update();
            }
        }

        /// <summary>
        /// Adds message to sorted message queue.
        /// </summary>
        /// <param name="msg"></param>
        void QueueMessage(DelayedMessage msg)
        {
            if (messages.Count == 0)
            {
                messages.Add(msg);
                return;
            }
            else
            {
                //shortcut for last message

                if (msg.DeliveryTime >= ((DelayedMessage)messages[messages.Count-1]).DeliveryTime)
                {
                    // Equal times go after existing ones, so messages with the same delivery time
                    // keep send order.
                    messages.Add(msg);
                    return;
                }

                // Strictly earlier than the head goes first; an equal time falls through to the
                // search and lands after it.
                if (msg.DeliveryTime < ((DelayedMessage)messages[0]).DeliveryTime)
                {
                    messages.Insert(0,msg);
                    return;
                }

                //binary search

                int l = 0;
                int r = messages.Count-1;

                // Keeps messages[l] <= new time < messages[r]; stops once they are adjacent, e.g.
                // times 1,3,5 with 4: l=1, r=2, insert at 2.
                while( (r-l) > 1)
                {
                    int c = (l+r)/2;

                    float deliveryTime = ((DelayedMessage)messages[c]).DeliveryTime;

                    if (msg.DeliveryTime >= deliveryTime)
                    {
                        l = c;
                    }
                    else
                    {
                        r = c;
                    }
                }

                // Inserting after l places the message after any others with the same time.
                messages.Insert(l+1, msg);                
            }
        }
    }
}
