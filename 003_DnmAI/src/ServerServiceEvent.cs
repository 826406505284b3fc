/*
 * Event carrying a server reply: the HTTP status, error text and decoded data payload.
 */
using System.Net;

public class ServerServiceEvent : GameEvent
{
	public static string EVENT_NAME = "ServerCommEvent";

	public HttpStatusCode statusCode;

	public string errorMessage;

	public System.Object data;

	public ServerServiceEvent()
	{
		name = EVENT_NAME;
	}
}
