/*
 * Keeps the player's chat conversations and chat partners, persisted through God.gameStates.
 * RefreshMessages pulls messages newer than lastMessageId and files each one into a Chat keyed by
 * opponent id. It counts unread incoming messages, saves the state and refreshes the chat and
 * header views. Chat sends messages and marks a conversation read; ChatRow is one message as the
 * server returns it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChatController : MonoBehaviour {
	public Dictionary<int, ProfileData> oponentes;
	public Dictionary<int, Chat> conversaciones;

	public int numNewMessages;

	/// <summary>
	/// -1 means the saved state hasn't been loaded yet; RefreshMessages loads it on first use.
	/// </summary>
	public long lastMessageId = -1;

	/// <summary>
	/// Ids of messages already added in this session, used to skip a message that arrives twice.
	/// This list lives only in memory.
	/// </summary>
	List<int> idsMensajeTemp;

	void Start () {
		// Must exist before the first refresh, because the reply handler reads it.
		idsMensajeTemp = new List<int>();

		RefreshMessages(null);
	}


	public void LoadPrevious()
	{
		conversaciones = God.gameStates.LoadState<Dictionary<int, Chat>>("pricemadness-chat-conversaciones");
		if (conversaciones == null)
		{
			conversaciones = new Dictionary<int, Chat>();
		}

		oponentes = God.gameStates.LoadState<Dictionary<int, ProfileData>>("pricemadness-chat-oponentes");
		if (oponentes == null)
		{
			oponentes = new Dictionary<int, ProfileData>();
		}

		// Replaces the -1 sentinel with the saved value.
		lastMessageId = God.gameStates.LoadState<int>("pricemadness-chat-lastMessageId");
	}

	public void RefreshMessages(Connection.GeneralCallback callback = null)
	{
		if (lastMessageId < 0)
		{
			LoadPrevious();
		}

		Dictionary<string, string> args = new Dictionary<string, string>();
		
		args.Add("acc", "load");
		// The highest message id seen so far is sent as last.
		args.Add("last", lastMessageId.ToString());
		
		God.connection.postUrl(Connection.precioUrl+"chat.php", args, delegate(string data, bool success)
		{
			if (success)
			{
				try
				{
					ChatResponse j = Utils.GetFromJson<ChatResponse>(data);


					if (j.chatRows != null)
					{
						foreach(ChatRow cr in j.chatRows)
						{
							if (!conversaciones.ContainsKey(cr.idOponente))
							{
								conversaciones.Add(cr.idOponente, new Chat(cr.idOponente));
							}
							{
								if (!idsMensajeTemp.Contains(cr.id))
								{
									conversaciones[cr.idOponente].Add(cr);
									
									// Only unread messages the player did not send are counted.
									// numNewMessages keeps accumulating and is not reset here.
									if (cr.nuevo && !cr.mio)
									{
										numNewMessages++;
									}
									
									// Example: with ids 10 and 12 already seen, an incoming 11
									// leaves lastMessageId at 12.
									lastMessageId = System.Math.Max(lastMessageId, cr.id);
									
									idsMensajeTemp.Add(cr.id);
								}
							}
						}

						God.gameStates.SaveState("pricemadness-chat-conversaciones", conversaciones);
						God.gameStates.SaveState("pricemadness-chat-lastMessageId", lastMessageId);
					}
					

					if (j.oponentes != null)
					{
						foreach(ProfileData oData in j.oponentes)
						{
							// Partners already known keep their stored profile; the server's copy
							// is added only for new ids.
							if (!oponentes.ContainsKey(oData.Id))
							{
								oponentes.Add(oData.Id, oData);
							}
						}

						God.gameStates.SaveState("pricemadness-chat-oponentes", oponentes);
					}


					God.ui.chat.UpdateData();
					God.ui.singleChat.UpdateSingleChat();
					God.ui.header.UpdateData();
				}
				catch (UnityException ex)
				{
					Debug.Log(ex.Message);
				}
			}

			// Runs whether or not the request succeeded.
			if (callback != null)
				callback(data, success);
		}, 3);
	}
	
	public void CreateNewChat(Camigo fr)
	{
		//les passamos la id del frind, y la foto
		ProfileData pd = new ProfileData(fr);
		CreateNewChat(pd);
	}


	/// <summary>
	/// Opens the conversation with a partner, creating and registering it when it is new. It then
	/// shows the chat panel and hides the wheel; ClosePopup reverses this.
	/// </summary>
	public void CreateNewChat(ProfileData pd)
	{
		if (conversaciones.ContainsKey(pd.Id))
		{
			God.ui.singleChat.Init(conversaciones[pd.Id]);
		}
		else
		{
			Chat chat = new Chat(pd.Id);
			conversaciones.Add(pd.Id, chat);
			
			if (!oponentes.ContainsKey(pd.Id))
			{
				oponentes.Add(pd.Id, pd);
			}

			God.ui.singleChat.Init(chat);


			God.gameStates.SaveState("pricemadness-chat-oponentes", oponentes);
		}
		
		God.ui.singleChat.gameObject.SetActive(true);
		God.newRulet.gameObject.SetActive(false);
	}
	
	public void ClosePopup()
	{
		God.ui.singleChat.gameObject.SetActive(false);
		God.newRulet.gameObject.SetActive(true);
	}
	
	public void OpenChatList()
	{
		God.ui.OpenUI(God.ui.chat, false); //esto es lo bueno, abrimos su panel, y guardamos el anterior en la lista de retorno
	}

}

public class ChatResponse
{
	public List<ChatRow> chatRows;
	public List<ProfileData> oponentes;
}

public class Chat
{
	public int idOponente;
	public List<ChatRow> mensajes;

	public int numNuevos;

	public Chat(int ido)
	{
		idOponente = ido;
		mensajes = new List<ChatRow>();
	}

	public void SendMessage(string msg, Connection.GeneralCallback callback)
	{
		Dictionary<string, string> args = new Dictionary<string, string>();
		
		args.Add("acc", "send");
		args.Add("ido", idOponente+"");
		args.Add("msg", msg);
		
		God.connection.postUrl(Connection.precioUrl+"chat.php", args, callback, 3);
	}


	/// <summary>
	/// Appends messages in arrival order and counts unread incoming ones, using the same rule as
	/// the controller.
	/// </summary>
	public void Add(ChatRow cr)
	{
		mensajes.Add(cr);

		if (cr.nuevo && !cr.mio)
		{
			numNuevos++;
		}
	}


	/// <summary>
	/// Marks every message read locally at once, without waiting for the server. It then saves the
	/// shared conversation map held by God.chats.
	/// </summary>
	public void ReadAllMessages()
	{
		Dictionary<string, string> args = new Dictionary<string, string>();
		
		args.Add("acc", "read");
		args.Add("ido", idOponente+"");
		
		God.connection.postUrl(Connection.precioUrl+"chat.php", args, null, 3);

		numNuevos = 0;

		foreach(ChatRow cr in mensajes)
		{
			cr.nuevo = false;
		}
		
		God.gameStates.SaveState("pricemadness-chat-conversaciones", God.chats.conversaciones);

		God.ui.header.UpdateData();
	}
}

public class ChatRow
{
	public int id;
	public int idOponente;
	public long fecha;
	public string texto;
	/// <summary>
	/// A message counts as unread when nuevo is true and mio is false.
	/// </summary>
	public bool mio;
	public bool nuevo;
}
