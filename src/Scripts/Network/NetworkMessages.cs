/*
 * Maps the game's message kinds onto ids for Unity's legacy networking and back, and defines the
 * payload classes. Each local Type becomes MsgType.Highest + value + 1, so the custom ids sit
 * above the built-in ones. ReadMessage reverses that offset and picks the payload class to decode.
 * Message entries pair a Type with an event, and Fire decodes an incoming message and hands the
 * payload to that event. Payloads with their own Serialize and Deserialize must read fields in the
 * order they were written.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Scripts.Network
{
    /// <summary>
    /// Отвечает за сетевые сообщения.
    /// </summary>
    public class NetworkMessages : MonoBehaviour
    {
        /// <summary>
        /// Serializable so it can be wired in the inspector; it carries the decoded payload.
        /// </summary>
        [System.Serializable]
        public class OnNetworkMessage : UnityEngine.Events.UnityEvent<MessageBase> { }

        /// <summary>
        /// Тип сетевого сообщения.
        /// </summary>
        public enum Type
        {
            /// <summary>
            /// A value's position sets its wire id, so inserting or reordering values changes ids
            /// that every peer must agree on.
            /// </summary>
            PlayerConnected,
            StartGame,
            PlayerTurnInfo,
            PlayerEndTurn,
            EndGame
        }

        /// <summary>
        /// Сетевое сообщение.
        /// </summary>
        [System.Serializable]
        public class Message
        {
            public short Type => ConvertToGlobalMessageType(messageContentType);    // тип сообщения в сети
            [SerializeField] private Type messageContentType;  // локальный тип сообщения
            [SerializeField] private OnNetworkMessage onMessageEvent; // при получении сообщения

            public void Fire(NetworkMessage message)
            {
                // ReadMessage gives null for an unknown id, and the event is still invoked with
                // that null.
                var messageContent = ReadMessage(message);
                onMessageEvent.Invoke(messageContent);
            }
        }

        /// <summary>
        /// Переводит локальный тип сообщения в глобальный тип для сети.
        /// </summary>
        /// <param name="messageContentType">Тип сообщения.</param>
        /// <returns>Сетевой тип сообщения.</returns>
        public static short ConvertToGlobalMessageType(Type messageContentType)
        {
            // PlayerConnected at 0 maps to Highest + 1, and EndGame at 4 maps to Highest + 5.
            return (short)(MsgType.Highest + (short)messageContentType + 1);
        }

        /// <summary>
        /// Читает сообщение.
        /// </summary>
        /// <param name="message">Сетевое сообщение.</param>
        /// <returns>Локальное сообщение.</returns>
        public static MessageBase ReadMessage(NetworkMessage message)
        {
            // Reverses the offset: an id of Highest + 3 gives 2, which is PlayerTurnInfo. Any id
            // outside the five mapped ones falls to the default case.
            var messageContentType = (Type)(message.msgType - ((short)MsgType.Highest + 1));

            switch (messageContentType)
            {
                case Type.PlayerTurnInfo:
                    return message.ReadMessage<PlayerTurnInfo>();
                case Type.PlayerConnected:
                    return message.ReadMessage<PlayerConnected>();
                case Type.StartGame:
                    return message.ReadMessage<StartGame>();
                case Type.PlayerEndTurn:
                    return message.ReadMessage<PlayerEndTurn>();
                case Type.EndGame:
                    return message.ReadMessage<EndGame>();
                default:
                    Debug.LogErrorFormat("Unknown message type: {0}", messageContentType);
                    return null;
            }
        }

        /// <summary>
        /// Клиенсткое сообщение для информации о ходе игрока.
        /// </summary>
        public class PlayerTurnInfo : MessageBase
        {
            public int playerId;
            public Vector2 force;
            public float torque;
            public int direction;

            /// <summary>
            /// Ints are sent as packed unsigned values. A negative id or direction still comes back
            /// unchanged, because it is cast to uint here and back to int on read.
            /// </summary>
            public override void Serialize(NetworkWriter writer)
            {
                writer.WritePackedUInt32((uint)playerId);
                writer.Write(force);
                writer.Write(torque);
                writer.WritePackedUInt32((uint)direction);
            }

            /// <summary>
            /// Reads in exactly the order Serialize writes.
            /// </summary>
            public override void Deserialize(NetworkReader reader)
            {
                playerId = (int)reader.ReadPackedUInt32();
                force = reader.ReadVector2();
                torque = reader.ReadSingle();
                direction = (int)reader.ReadPackedUInt32();
            }
        }

        /// <summary>
        /// Клиентское сообщение для завершения хода игрока.
        /// </summary>
        public class PlayerEndTurn : MessageBase
        {
            public int playerId;
            public bool success;
            public Vector2 position;
            public Vector3 rotation;

            public override void Serialize(NetworkWriter writer)
            {
                writer.WritePackedUInt32((uint)playerId);
                writer.Write(success);
                writer.Write(position);
                writer.Write(rotation);
            }

            public override void Deserialize(NetworkReader reader)
            {
                playerId = (int)reader.ReadPackedUInt32();
                success = reader.ReadBoolean();
                position = reader.ReadVector2();
                rotation = reader.ReadVector3();
            }
        }

        /// <summary>
        /// Сообщение для старта игры.
        /// </summary>
        public class StartGame : MessageBase
        {
            /// <summary>
            /// The server draws this from 0 to 999998 and sends it to every client in the same
            /// message.
            /// </summary>
            public int randomSeed;
            /// <summary>
            /// The server fills this from its knife array, which is indexed by player id.
            /// </summary>
            public int[] selectedKnifes;
        }

        /// <summary>
        /// Клиентское сообщение о подключении игрока.
        /// </summary>
        public class PlayerConnected : MessageBase
        {
            /// <summary>
            /// The server stores knifeId at this index in a two-slot array and drops the message if
            /// the id is outside 0 to 1.
            /// </summary>
            public int playerId;
            public int knifeId;

            public override void Serialize(NetworkWriter writer)
            {
                writer.WritePackedUInt32((uint)playerId);
                writer.WritePackedUInt32((uint)knifeId);
                
            }

            public override void Deserialize(NetworkReader reader)
            {
                playerId = (int)reader.ReadPackedUInt32();
                knifeId = (int)reader.ReadPackedUInt32();
            }
        }

        /// <summary>
        /// Клиентское сообщение для конца игры (о проигрыше игрока).
        /// </summary>
        public class EndGame : MessageBase
        {
            public int winnerId;
            public int[] score;
        }
    }
}
