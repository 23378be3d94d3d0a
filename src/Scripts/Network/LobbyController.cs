using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;

namespace Scripts.Network
{
    [System.Serializable]
    public class OnNetworkMessage : UnityEngine.Events.UnityEvent<NetworkMessage> { }

    [System.Serializable]
    public class OnConnectMessage : UnityEngine.Events.UnityEvent<int> { }

    /// <summary>
    /// Отвечает за управление лобби.
    /// </summary>
    public class LobbyController : MonoBehaviour
    {
        /// <summary>
        /// Valid only once m_client exists, after a create or a join.
        /// </summary>
        public int PlayerId => m_client.connection.connectionId;

        [SerializeField] private string m_matchName;    // название матча
        [SerializeField] private uint m_matchSize;       // макс кол-во игроков
        [SerializeField] private OnConnectMessage m_onConnectMessage; // при успешном подключении инициализирует локальный id игрока
        [SerializeField] private NetworkMessages.Message[] m_messages; // сетевые сообщения

        private bool m_matchCreated;    // был ли создан матч
        private NetworkMatch m_networkMatch; // матч в сети
        private NetworkClient m_client;      // клиент сети
        private System.Collections.Generic.List<MatchInfoSnapshot> m_matchList = new System.Collections.Generic.List<MatchInfoSnapshot>(); // список матчнй
        /// <summary>
        /// One knife slot per player id; PlayerConnected ids outside 0 to 1 are rejected.
        /// </summary>
        private int[] m_playerKnifes = new int[2];

        private void Awake()
        {
            // добавляет на объект сетевой матч
            m_networkMatch = gameObject.AddComponent<NetworkMatch>();
        }

        /// <summary>
        /// Запускает поиск игры.
        /// </summary>
        public void FindGame()
        {
            // Tears down any earlier client and server, and clears m_matchCreated, so a repeated
            // search starts fresh.
            DropAllConnections();
            ConnectRoom();
        }

        /// <summary>
        /// Отправляет сетевое сообщение.
        /// </summary>
        /// <param name="type">Тип сообщения.</param>
        /// <param name="messageContent">Содержимое сообщения.</param>
        public void SendMessage(NetworkMessages.Type type, MessageBase messageContent)
        {
            // Needs m_client, which exists only after a create or a join succeeds.
            short messageTypeOnServer = NetworkMessages.ConvertToGlobalMessageType(type);
            m_client.Send(messageTypeOnServer, messageContent);
        }

        private void CreateRoom()
        {
            // Advertised with an empty password so other players' ListMatches can return it.
            bool advertise = true;
            string password = string.Empty;

            m_networkMatch.CreateMatch(m_matchName, m_matchSize, advertise, password, string.Empty, string.Empty, 0, 0, OnMatchCreate);
        }

        private void ConnectRoom()
        {
            // First page of up to 20 matches, no name filter, private matches excluded.
            m_networkMatch.ListMatches(0, 20, string.Empty, true, 0, 0, OnMatchList);
        }

        /// <summary>
        /// Срабатывает, если матч создан успешно.
        /// </summary>
        /// <param name="success">Успешность.</param>
        /// <param name="extendedInfo">О дополнительной информации.</param>
        /// <param name="matchInfo">Информация о матче.</param>
        private void OnMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo)
        {
            if (success)
            {
                Debug.Log("Create match succeeded");
                m_matchCreated = true;

                // The server listens before the local client connects to it below.
                NetworkServer.Listen(matchInfo, 9000);
                Utility.SetAccessTokenForNetwork(matchInfo.networkId, matchInfo.accessToken);

                // Server handlers go in before the local client connects, so its first messages
                // are relayed.
                RegisterServerMessages();

                SetupLocalClient();
            }
            else
            {
                Debug.LogError("Create match failed: " + extendedInfo);
            }
        }

        /// <summary>
        /// Инициализирует локального клиента.
        /// </summary>
        private void SetupLocalClient()
        {
            // The host plays through a local client on its own server, using the same handlers as
            // a remote client.
            m_client = ClientScene.ConnectLocalServer();
            m_client.RegisterHandler(MsgType.Connect, OnConnected);
            m_client.RegisterHandler(MsgType.Disconnect, OnDisconnect);
        }

        /// <summary>
        /// Срабатывает, если клиент успешно подлключился.
        /// </summary>
        /// <param name="msg">Сообщение сети.</param>
        private void OnConnected(NetworkMessage msg)
        {
            Debug.Log("Connected!");

            // Client handlers are registered only once connected. The connection id then becomes
            // the local player id.
            RegisterClientMessages();

            Debug.LogFormat("PlayerId: {0}", m_client.connection.connectionId);
            m_onConnectMessage.Invoke(m_client.connection.connectionId);
        }

        /// <summary>
        /// Срабатывает, если клиент отключился.
        /// </summary>
        /// <param name="msg">Сообщение сети.</param>
        private void OnDisconnect(NetworkMessage msg)
        {
            Debug.Log("Disconnected!");

            // Any disconnect drops both the client and, on the host, the server.
            DropAllConnections();
        }

        private void DropAllConnections()
        {
            if (m_client != null && m_client.isConnected)
            {
                m_client.Shutdown();
            }

            if (NetworkServer.active)
            {
                NetworkServer.Shutdown();
            }

            // Cleared so a later OnMatchJoined does not abort.
            m_matchCreated = false;
        }

        /// <summary>
        /// Срабатывает, когда получил список матчей.
        /// </summary>
        /// <param name="success">Успешность.</param>
        /// <param name="extendedInfo">О дополнительной информации.</param>
        /// <param name="matches">Список матчей.</param>
        private void OnMatchList(bool success, string extendedInfo, System.Collections.Generic.List<MatchInfoSnapshot> matches)
        {
            // The first listed match is joined without checking its free slots.
            if (success && matches != null && matches.Count > 0)
            {
                // если все норм, находит первый матч и подключается
                m_networkMatch.JoinMatch(matches[0].networkId, string.Empty, string.Empty, string.Empty, 0, 0, OnMatchJoined);
            }
            else if (!success) // если чтото пошло не так
            {
                Debug.LogError("List match failed: " + extendedInfo);
            }
            else if (matches != null && matches.Count == 0)
            {
                CreateRoom();
            }
        }

        /// <summary>
        /// Срабатывает, если удалось подключиться к матчу.
        /// </summary>
        /// <param name="success">Успешность.</param>
        /// <param name="extendedInfo">О дополнительной информации.</param>
        /// <param name="matchInfo">Информация о матче.</param>
        private void OnMatchJoined(bool success, string extendedInfo, MatchInfo matchInfo)
        {
            if (success)
            {
                Debug.Log("Join match succeeded");

                // Keeps a host from building a second client for a match it already runs.
                if (m_matchCreated) // если матч уже создан этим клиентом, нового клиента не создаём
                {
                    Debug.LogWarning("Match already set up, aborting...");
                    return;
                }

                // The access token is set before connecting to the match.
                Utility.SetAccessTokenForNetwork(matchInfo.networkId, matchInfo.accessToken);
                m_client = new NetworkClient();                                                 // создает нового пользователя
                m_client.RegisterHandler(MsgType.Connect, OnConnected);          // на подключение назначает метод подключения
                m_client.RegisterHandler(MsgType.Disconnect, OnDisconnect);      // на уничтожение назначает метод отключения
                // OnConnected runs from the handler registered above once this connection
                // completes.
                m_client.Connect(matchInfo);
            }
            else
            {
                Debug.LogError("Join match failed " + extendedInfo);
            }
        }

        /// <summary>
        /// Регистрация сообщений на сервере.
        /// </summary>
        private void RegisterServerMessages()
        {
            // для подключения
            NetworkServer.RegisterHandler(NetworkMessages.ConvertToGlobalMessageType(NetworkMessages.Type.PlayerConnected), RedirectMessageToClients);

            // для остальных
            foreach (var message in m_messages)
            {
                NetworkServer.RegisterHandler(message.Type, RedirectMessageToClients);
            }
        }

        /// <summary>
        /// Срабатывает, когда сервер получает сообщение от клиента.
        /// Перенаправляет всем клиентам.
        /// </summary>
        /// <param name="message">Сообщение от клиента.</param>
        private void RedirectMessageToClients(NetworkMessage message)
        {
            // PlayerConnected is consumed by the server rather than relayed; clients get StartGame
            // instead.
            if (message.msgType == NetworkMessages.ConvertToGlobalMessageType(NetworkMessages.Type.PlayerConnected))
            {
                var messageContent = (NetworkMessages.PlayerConnected)NetworkMessages.ReadMessage(message);

                // The bounds check guards m_playerKnifes against ids outside 0 to 1.
                if (messageContent == null || messageContent.playerId < 0 || messageContent.playerId >= m_playerKnifes.Length)
                {
                    Debug.LogWarningFormat("Invalid player id in PlayerConnected message from connection {0}", message.conn != null ? message.conn.connectionId : -1);
                    return;
                }

                m_playerKnifes[messageContent.playerId] = messageContent.knifeId;

                // Any PlayerConnected arriving while the count equals m_matchSize sends StartGame
                // again with a new seed.
                if (NetworkServer.connections.Count == m_matchSize)
                {
                    NetworkMessages.StartGame startGameMessage = new NetworkMessages.StartGame();
                    // Random.Range with int bounds excludes the upper bound, giving 0 to 999998.
                    // The one seed goes to every client.
                    startGameMessage.randomSeed = Random.Range(0, 999999);
                    // Sends the same array instance, indexed by player id.
                    startGameMessage.selectedKnifes = m_playerKnifes;
                    NetworkServer.SendToAll(NetworkMessages.ConvertToGlobalMessageType(NetworkMessages.Type.StartGame), startGameMessage);
                }
            }
            else
            {
                // Other messages are decoded and re-sent to every client, the sender included.
                var messageContent = NetworkMessages.ReadMessage(message);
                NetworkServer.SendToAll(message.msgType, messageContent);
            }
        }

        /// <summary>
        /// Регистрация сообщений для клиенат.
        /// </summary>
        private void RegisterClientMessages()
        {
            foreach (var message in m_messages)
            {
                // Each configured message type is bound to its own Fire.
                m_client.RegisterHandler(message.Type, message.Fire);
            }
        }
    }
}
