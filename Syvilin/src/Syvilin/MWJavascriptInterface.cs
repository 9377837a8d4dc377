/*
 * Exposes MainActivity actions to JavaScript running in the app's WebView. Every method is marked
 * [Export] and forwards to the MainActivity method of the same name. Where a method takes a
 * string, it is handed on unchanged; its format is decided by the page script and MainActivity,
 * not here. Android calls JavaScript interface methods on a WebView background thread rather than
 * the UI thread, so any UI work has to be marshalled by the activity.
 */
using System;
using Android.Util;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Widget;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Views.Animations;
using Android.Graphics;
using Android.Text;
using Android.Media;
using Android.Hardware;
using Android.Views.InputMethods;
using Android.Net;
using Android.Content.Res;
using Android.Preferences;
using Java.Interop;
using Java.IO;
using Uri = Android.Net.Uri;

namespace Syvilin
{
    /// <summary>
    /// Deriving from Java.Lang.Object lets the instance be handed to the Java side of the WebView.
    /// </summary>
    public class MWJavascriptInterface : Java.Lang.Object
    {
        /// <summary>
        /// Every exported call goes to this one activity, set in the constructor.
        /// </summary>
        MainActivity activity;

        public MWJavascriptInterface( MainActivity _activity ) {
            activity = _activity;
        }
        
		/// <summary>
		/// [Export] publishes the method to Java under this exact name; renaming it breaks any page
		/// script that calls it by that name.
		/// </summary>
		[Export]
		public void headerLoaded( ) {
            activity.headerLoaded();
        }

        /// <summary>
        /// The whole sign-in payload travels as one string, and parsing it is left to MainActivity.
        /// </summary>
        [Export]
        public void signIn( string data ) {
            activity.signIn( data );
        }

        [Export]
        public void signInFB()
        {
            activity.signInFB();
        }

        [Export]
        public void signUp(string data)
        {
            activity.signUp(data);
        }

        /// <summary>
        /// Takes no arguments; the page only triggers the action, and the activity holds the state
        /// it needs.
        /// </summary>
        [Export]
        public void signOut() {
            activity.signOut();
        }

        [Export]
        public void forgotPassword(string data) {
            activity.forgotPassword(data);
        }

        [Export]
        public void setSubject(string data) {
            activity.setSubject(data);
        }

        [Export]
        public void getTopics(string data){
            activity.getTopics(data);
        }

        [Export]
        public void solve(string data) {
            activity.solve(data);
        }

		[Export]
        public void saveProblem(string data) {
            activity.saveProblem(data);
        }

        [Export]
        public void getGlossaryDefinition( string data )
        {
            activity.getGlossaryDefinition(data);
        }

        [Export]
        public void expandExampleNode(string data) {
            activity.expandExampleNode(data);
        }

        [Export]
        public void generateExample(string data) {
            activity.generateExample(data);
        }

        [Export]
        public void refreshProblems(string data) {
            activity.refreshProblems(data);
        }

        [Export]
        public void loadProblem(string data) {
            activity.loadProblem(data);
        }

		[Export]
		public void refreshSolutions( string data )
		{
			activity.refreshSolutions(data);
		}

		[Export]
		public void loadSolution(string data) {
			activity.loadSolution(data);
		}

        [Export]
        public void updateMathSettings(string data)
        {
            activity.updateMathSettings(data);
        }

        [Export]
        public void updateEmailSettings(string data)
        {
            activity.updateEmailSettings(data);
        }

        [Export]
        public void updatePasswordSettings(string data)
        {
            activity.updatePasswordSettings(data);
        }

        [Export]
        public void updateGeneralSettings(string data)
        {
            activity.updateGeneralSettings(data);
        }

        [Export]
        public void deleteAccount(string data)
        {
            activity.deleteAccount(data);
        }

        [Export]
        public void solutionFeedback(string data)
        {
            activity.solutionFeedback(data);
        }

        [Export]
        public void viewSteps() {
            activity.viewSteps();
        }

        /// <summary>
        /// The plan string is passed through untouched, so the values it may take are those
        /// MainActivity.purchase accepts.
        /// </summary>
        [Export]
		public void purchase(string plan){
			activity.purchase(plan);
		}

		[Export]
		public void cancelSubscription(){
			activity.cancelSubscription();
		}
    }
}
