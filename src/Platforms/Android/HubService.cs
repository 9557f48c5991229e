/*
 * Runs an Android started service that puts itself in the foreground. Each start command makes
 * sure the notification channel "10000" exists, builds a notification for that channel, and passes
 * it to StartForeground. The channel is created before the notification is posted because on
 * Android 8 and later a notification for an unknown channel is not shown. OnBind returns null, so
 * clients cannot bind to the service. Returning Sticky asks the system to recreate the service
 * after it has been killed.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.LifecycleEvents;

namespace Gardanor.Mobile.Platforms.Android
{
    [Service]

    public class HubService : Service 
    {
     
        public override IBinder OnBind(Intent intent)
        {
            return null;

        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            CreateNotificationChannel();

            var notification = CreateNotification();
            // The notification id is the int 10000; the channel id "10000" is a separate string
            // namespace.
            StartForeground(10000, notification);
            return StartCommandResult.Sticky;

        }

        private void CreateNotificationChannel()
        {
            // Notification channels exist only from API 26; older versions skip this step and the
            // builder's channel id has no effect.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O) {
                return;
            }
            string name = "gardanor Komum Servisi";

            string description = "Gardanor Servis Kanali";


            NotificationChannel channel = new NotificationChannel("10000", name, NotificationImportance.Default)
            {
                Description = description
            };

            var notificationManager = (NotificationManager)GetSystemService(NotificationService);

            notificationManager.CreateNotificationChannel(channel);
        }


        private Notification CreateNotification()
        {
            // SetTimeoutAfter(5000) has the system cancel the notification 5 seconds after it is
            // posted, and SetOngoing(false) lets the user swipe it away.
            var notification = new NotificationCompat.Builder(this, "10000")

                .SetContentTitle("gardanor Konum Servisi")

                .SetContentText("Servis Calisiyor")

                .SetSmallIcon(Microsoft.Maui.Resource.Drawable.logo_client_profile)

                .SetSilent(true)

                .SetAutoCancel(true)

                .SetTimeoutAfter(5000)

                .SetOngoing(false)

                .Build();

            return notification;
        }
           
        }
}
