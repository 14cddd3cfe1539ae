/*
 * Shows a two-button Android alert dialog and reports the user's choice to one replaceable
 * handler, through a lazily created shared instance. showDialog replaces any earlier handler. The
 * OK and Cancel button callbacks each fetch a "dialog_state" event, set its data to
 * JaltaBexDialogState.OK or Cancel, and pass it to that handler. The handler stays until the next
 * showDialog or removeAllEventListeners.
 */
using System;

using Android.App;
using Android.Content;
using Android.Gms.Ads;
using Android.Gms.Ads.Reward;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Widget;
using Android.Views;

using Android.Gms.Ads.Identifier;
using Android.Runtime;
using Microsoft.Xna.Framework;

namespace JaltaBex.Platform {
    public class JaltaBexDialogManager {

        private static JaltaBexDialogManager instance = null;

        private event JaltaBexDialogEventHandler evtHandler;

        public static JaltaBexDialogManager current {
            get {
                if (JaltaBexDialogManager.instance == null) {
                    JaltaBexDialogManager.instance = new JaltaBexDialogManager();
                }
                return JaltaBexDialogManager.instance;
            }
        }

        private void okHandler(object sender,DialogClickEventArgs args) {
            // With no handler the click is dropped silently, for example after
            // removeAllEventListeners.
            if (evtHandler != null) {
                JaltaBexEvent evt = JaltaBexEventManager.getEvent("dialog_state");
                evt.setData(JaltaBexDialogState.OK);
                evtHandler(evt);
            }
        }

        private void cancelHandler(object sender, DialogClickEventArgs args) {
            if (evtHandler != null) {
                JaltaBexEvent evt = JaltaBexEventManager.getEvent("dialog_state");
                evt.setData(JaltaBexDialogState.Cancel);
                evtHandler(evt);
            }
        }

        public void showDialog(string title, string content, JaltaBexDialogEventHandler handler ) {

            // Clearing before adding keeps exactly one subscriber, so a handler from an earlier
            // dialog is not called for this one.
            this.evtHandler = null;
            this.evtHandler += handler;

            var activity = Game.Activity;

            AlertDialog.Builder builder = new AlertDialog.Builder(activity);
            builder.SetTitle(title);
            builder.SetMessage(content);
            builder.SetNegativeButton("Cancel", new EventHandler<DialogClickEventArgs>(cancelHandler));
            builder.SetPositiveButton("OK", new EventHandler<DialogClickEventArgs>(okHandler));
            // Show returns at once. The choice arrives later through okHandler or cancelHandler.
            builder.Show();

            JaltaBexConsole.writeLine("evt handler counts:" + evtHandler.GetInvocationList().Length);

        }


        public void removeAllEventListeners() {
            this.evtHandler = null;
        }

    }

}
