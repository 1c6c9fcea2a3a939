/*
 * Parameterless signal type; dispatching it carries no data.
 */
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class RequestGeneralLocalNotificationSignal : Signal
	{
	}
}
