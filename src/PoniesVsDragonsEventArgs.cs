/*
 * Carries one input or game event to listeners. Every event has a type and the GameTime it
 * happened at. Delta, AbilityName and Target are optional and set by the matching constructor or
 * setter. ToString gives a short label for the pause, quit and move types.
 */
using System;
using Microsoft.Xna.Framework;

namespace PoniesVsDragons
{
    class PoniesVsDragonsEventArgs : EventArgs
    {
        /// <summary>
        /// The kind of event; listeners read it to decide which optional fields apply.
        /// </summary>
        public enum EventType
        {
            QUIT,
            PAUSE,
            MOVE,
            ABILITY,
            UPGRADES,
        }

        private EventType eventType;
        private GameTime gameTime;
        /// <summary>
        /// Set by the Delta constructor or setter and otherwise left at (0, 0).
        /// </summary>
        private Vector2 delta;
        private String abilityName;
        /// <summary>
        /// Has no constructor parameter, so a target is only attached through the setter.
        /// </summary>
        private UnitModel target;

        public EventType Event
        {
            get
            {
                return eventType;
            }
            set
            {
                eventType = value;
            }
        }

        public GameTime EventTime
        {
            get
            {
                return gameTime;
            }
        }

        public Vector2 Delta
        {
            get
            {
                return delta;
            }
            set
            {
                delta = value;
            }
        }

        public String AbilityName
        {
            get
            {
                return abilityName;
            }
            set
            {
                abilityName = value;
            }
        }

        public UnitModel Target
        {
            get
            {
                return target;
            }
            set
            {
                target = value;
            }
        }

        /// <summary>
        /// EventTime has no setter, so the GameTime passed here is fixed for the object's life.
        /// </summary>
        public PoniesVsDragonsEventArgs(GameTime gameTime, EventType eventType)
        {
            this.gameTime = gameTime;
            this.eventType = eventType;
        }
        public PoniesVsDragonsEventArgs(GameTime gameTime, EventType eventType, Vector2 delta)
            : this(gameTime, eventType)
        {
            this.delta = delta;
        }
        public PoniesVsDragonsEventArgs(GameTime gameTime, EventType eventType, String abilityName)
            : this(gameTime, eventType)
        {
            this.abilityName = abilityName;
        }

        public override String ToString()
        {
            String time = gameTime.TotalGameTime.ToString();
            // The enum name is joined with a word, so PAUSE gives "PAUSEPause"; types other than
            // pause, quit and move fall back to EventArgs.ToString.
            switch (eventType)
            {
                case EventType.PAUSE:
                    return eventType + "Pause";
                case EventType.QUIT:
                    return eventType + "Quit";
                case EventType.MOVE:
                    return eventType + "Move";
                default:
                    return base.ToString();
            }
        }
    }
}
