using System;
using AOT;
using CurriculumAppAPI.Interfaces;

namespace CurriculumAppAPI.Implementation
{
	/// <summary>
	/// The signed-in parent, as the native library knows them, and the parent area that a game
	/// (a child app) opens.
	/// </summary>
	internal class ParentFunctionalityManager : IParentFunctionalityManager
	{
		// Kept in a static field so the delegate handed to native code is not garbage collected.
		static NativeBridge_Base.ParentUICloseCallback PARENT_UI_CLOSE_CALLBACK = null;

		private Action _closeCallback = null;

		internal string ParentIdForCloudServer
		{
			get { return APIManager.NativeBridge.GetSWID(); }
		}

		internal string ParentAccessTokenForCloudServer
		{
			get { return APIManager.NativeBridge.GetAccessToken(); }
		}

		public bool IsParentLoggedIn
		{
			get { return !string.IsNullOrEmpty(ParentIdForCloudServer); }
		}

		public void OpenParentUI(Action closeCallback)
		{
			_closeCallback = closeCallback;
			ReturnToParentUI();
		}

		/// <summary>
		/// Opens the parent area again, with the close callback the game gave last.
		/// </summary>
		internal void ReturnToParentUI()
		{
			APIManager.NativeBridge.OpenParentFunctionality(true, PARENT_UI_CLOSE_CALLBACK ?? (PARENT_UI_CLOSE_CALLBACK = OnParentUIClose), string.Empty);
		}

		internal void ParentUICloseCloseCallback()
		{
			if (_closeCallback != null)
				_closeCallback();
		}

		[MonoPInvokeCallback(typeof(NativeBridge_Base.ParentUICloseCallback))]
		static void OnParentUIClose()
		{
			(APIManager.Instance.GetParentFunctionalityManager() as ParentFunctionalityManager).ParentUICloseCloseCallback();
		}
	}
}
