// Stand-in for Firebase Invites, a Google service that is not rebuilt: nothing is sent (the
// invites are written to the Unity log), and the game was not opened from an invite, which a
// handler of InviteNotReceived is told as soon as it is added.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Invites
{
    public class Invite
    {
        public string TitleText { get; set; }
        public string MessageText { get; set; }
        public string CallToActionText { get; set; }
        public Uri DeepLinkUrl { get; set; }
        public string GoogleAnalyticsTrackingId { get; set; }
    }

    public class InviteReceivedEventArgs : EventArgs
    {
        public string InvitationId { get; private set; }
        public Uri DeepLink { get; private set; }
    }

    public class InviteErrorReceivedEventArgs : EventArgs
    {
        public string ErrorMessage { get; private set; }
    }

    public static class FirebaseInvites
    {
        public static event EventHandler<InviteReceivedEventArgs> InviteReceived;
        public static event EventHandler<InviteErrorReceivedEventArgs> ErrorReceived;

        public static event EventHandler<EventArgs> InviteNotReceived
        {
            add { value(null, EventArgs.Empty); }
            remove { }
        }

        public static Task SendInviteAsync(Invite invite)
        {
            Debug.Log("FirebaseInvites.SendInvite: " + invite.TitleText + " - " + invite.MessageText + " " + invite.DeepLinkUrl);
            return Task.CompletedTask;
        }

        public static Task ConvertInvitationAsync(string invitationId)
        {
            Debug.Log("FirebaseInvites.ConvertInvitation: " + invitationId);
            return Task.CompletedTask;
        }
    }
}
