/*
 * Command whose Execute retains itself, then calls CleanLocalNotifications, RegisterNotification
 * and InitLocalNotifications with the cancel-old flag true, in that order, and releases itself in
 * the same call.
 */
using strange.extensions.command.impl;


using TabTale;

namespace TabTale.Zenmenia
{
	public class RequestGeneralLocalNotificationCommand : Command
	{
		public override void Execute ()
		{	
			Retain ();

			CleanLocalNotifications ();
			RegisterNotification ();
			InitLocalNotifications (true);

			Release ();
		}

		public  void RegisterNotification ()
		{
			
		}

		public  void InitLocalNotifications (bool pCancelAllOldOnes)
		{
			
		}

		public void CleanLocalNotifications ()
		{
			
		}
	}

}
