using System;
using SoftwareAssessment.UtilityManager;
using Visio = Microsoft.Office.Interop.Visio;

namespace SoftwareAssessment
{
	#region User Interface Builder Class

	/// <summary>
	/// This class Builds the User interface i.e. Menu and 
	/// toolbar buttons. Toolbar buttons are similar to 
	/// menu items.
	/// </summary>
	internal class UIBuilder
	{
		#region user interface data
			
		// Menu for Visio
		private SoftwareAssessment.VisioManager.VisioMenu docMenu = null;

		// Toolbar for Visio
		private SoftwareAssessment.VisioManager.VisioToolBar docToolbar = null;
			
		// Array of menu Items for this addin
		private SoftwareAssessment.VisioManager.VisioMenu.AddinMenuItem[] addinMenuItemsList = null;

		// Array of toolbar Items for this addin
		private SoftwareAssessment.VisioManager.VisioToolBar.AddinToolBarItem[] addinToolBarItemsList = null;
			
		// Import menu item for menu list
		private SoftwareAssessment.VisioManager.VisioMenu.AddinMenuItem importMenuItem = null;

		// Find menu item for menu list
		private SoftwareAssessment.VisioManager.VisioMenu.AddinMenuItem findByMenuItem = null;

		// Status window menu item for menu list
		private SoftwareAssessment.VisioManager.VisioMenu.AddinMenuItem statusWindowMenuItem = null;

		// Report window menu item for menu list 
		private SoftwareAssessment.VisioManager.VisioMenu.AddinMenuItem reportWindowMenuItem = null;

		// Help menu item for menu list
		private SoftwareAssessment.VisioManager.VisioMenu.AddinMenuItem helpMenuItem = null;
			
		// Import toolbar button item
		private SoftwareAssessment.VisioManager.VisioToolBar.AddinToolBarItem importToolbarItem = null;

		// Find toolbar button item
		private SoftwareAssessment.VisioManager.VisioToolBar.AddinToolBarItem findByToolbarItem = null;

		// Status window toolbar button item
		private SoftwareAssessment.VisioManager.VisioToolBar.AddinToolBarItem statusWindowToolbarItem = null;

		// Report window toolbar button item
		private SoftwareAssessment.VisioManager.VisioToolBar.AddinToolBarItem reportWindowToolbarItem = null;

		// Help toolbar button item
		private SoftwareAssessment.VisioManager.VisioToolBar.AddinToolBarItem helpToolbarItem = null;

		#endregion

		#region methods for UI building

		/// <summary>
		/// This function is used to build the User Interface
		/// for the addin. Here the Menu and Toolbar are built.
		/// </summary>
		/// <param name="visioDocument">param visioDocument</param>
		public void BuildUI(Visio.Document visioDocument)
		{
			// Get the user interface objects from the resource but defined in 
			// the UI builder class. This is done so that the user interface
			// components can be incorporated for versions.
			this.addinMenuItemsList = InitialiseMenuUI(visioDocument.ID);

			// Build Menu with the above defined items
			this.docMenu = new SoftwareAssessment.VisioManager.VisioMenu();
			// The menu is built from the array this builder just filled, so the stored item
			// references here are the same objects RefreshUIObject later changes.
			this.docMenu.BuildMenu(visioDocument, Global.GetResourceString("MenuCaption"), this.addinMenuItemsList);
				
			// Get the user interface objects from the resource but defined in 
			// the UI builder class. This is done so that the user interface
			// components can be incorporated for versions.
			this.addinToolBarItemsList = InitialiseToolbarUI(visioDocument.ID);

			// Build Toolbar with the above defined items
			this.docToolbar = new SoftwareAssessment.VisioManager.VisioToolBar();
			// The toolbar gets its own item objects, separate from the menu items, so every
			// checked state has to be set on both a menu item and a toolbar item.
			this.docToolbar.BuildToolBar(visioDocument, Global.GetResourceString("ToolbarCaption"),
				this.addinToolBarItemsList, Global.DefaultToolBar);
		}

		/// <summary>
		/// This function is used to initialize all the items that
		/// are to appear in the addins menu.
		/// </summary>
		/// <param name="docID">Document ID</param>
		/// <returns>array of Menu Items</returns>
		public SoftwareAssessment.VisioManager.VisioMenu.AddinMenuItem[] InitialiseMenuUI(int docID)
		{
			// Array of Addin Menu Items
			SoftwareAssessment.VisioManager.VisioMenu.AddinMenuItem[] menuItems = new SoftwareAssessment.VisioManager.VisioMenu.AddinMenuItem[5];
				
			// Special Note: FaceId represents a valid image in the Visio ImageBag collection
			// on which this Toolbar depends. It must be a valid index otherwise Visio Toolbar
			// will not appear at Runtime.

			this.importMenuItem = new SoftwareAssessment.VisioManager.VisioMenu.AddinMenuItem();
			this.importMenuItem.Caption = Global.Import;
			// DocId ties each entry to the document passed to BuildUI. Calling BuildUI for another
			// document replaces all the stored items, so later refreshes affect only the newest
			// ones.
			this.importMenuItem.DocId = docID;
			// AppId and ActionId are literal strings, so whatever dispatches the commands must use
			// exactly the same values.
			this.importMenuItem.AppId = "SoftwareAssessmentAddin";
			this.importMenuItem.ActionId = "ImportData";
			// The menu and toolbar must use the same FaceId and ActionId for each entry, so a
			// button and its menu item show the same image and run the same action.
			this.importMenuItem.FaceId = 122;
			// The array positions fix the order in which the entries appear. Changing them also
			// moves the group separators set by BeginGroup.
			menuItems[0] = this.importMenuItem;

			this.findByMenuItem = new SoftwareAssessment.VisioManager.VisioMenu.AddinMenuItem();
			this.findByMenuItem.Caption = Global.FindBy;
			this.findByMenuItem.DocId = docID;
			this.findByMenuItem.AppId = "SoftwareAssessmentAddin";
			this.findByMenuItem.ActionId = "FindUpgradeWindow";
			this.findByMenuItem.FaceId = 106;
			// BeginGroup starts a new group at Find and at Help, so Import stands alone, Find,
			// Status and Report form one group, and Help forms the last.
			this.findByMenuItem.BeginGroup = true;
			menuItems[1] = this.findByMenuItem;

			this.statusWindowMenuItem = new SoftwareAssessment.VisioManager.VisioMenu.AddinMenuItem();
			this.statusWindowMenuItem.Caption = Global.StatusWindow;
			this.statusWindowMenuItem.DocId = docID;
			this.statusWindowMenuItem.AppId = "SoftwareAssessmentAddin";
			this.statusWindowMenuItem.ActionId = "StatusWindow";
			this.statusWindowMenuItem.FaceId = 119;
			menuItems[2] = this.statusWindowMenuItem;

			this.reportWindowMenuItem = new SoftwareAssessment.VisioManager.VisioMenu.AddinMenuItem();
			this.reportWindowMenuItem.Caption = Global.ReportWindow;
			this.reportWindowMenuItem.DocId = docID;
			this.reportWindowMenuItem.AppId = "SoftwareAssessmentAddin";
			this.reportWindowMenuItem.ActionId = "ReportWindow";
			this.reportWindowMenuItem.FaceId = 223;
			menuItems[3] = this.reportWindowMenuItem;

			this.helpMenuItem = new SoftwareAssessment.VisioManager.VisioMenu.AddinMenuItem();
			this.helpMenuItem.Caption = Global.Help;
			this.helpMenuItem.DocId = docID;
			this.helpMenuItem.AppId = "SoftwareAssessmentAddin";
			this.helpMenuItem.ActionId = "Help";
			this.helpMenuItem.FaceId = 133;
			this.helpMenuItem.BeginGroup = true;
			menuItems[4] = this.helpMenuItem;
				
			// All five slots are always filled, so the array never contains a null entry.
			return menuItems;
		}

		/// <summary>
		/// This function is used to initialize all the items that
		/// are to appear in the addins Toolbar.
		/// </summary>
		/// <param name="docID">Document ID</param>
		/// <returns>array of Toolbar button</returns>
		public SoftwareAssessment.VisioManager.VisioToolBar.AddinToolBarItem[] InitialiseToolbarUI(int docID)
		{
			// Array of Addin Toolbar Items
			SoftwareAssessment.VisioManager.VisioToolBar.AddinToolBarItem[] toolBarItems = new SoftwareAssessment.VisioManager.VisioToolBar.AddinToolBarItem[5];
				
			// Note FaceId represents a valid image in the Visio ImageBag collection
			// on which this Toolbar depends. It must be a valid index otherwise Visio Toolbar
			// will not appear at Runtime.

			this.importToolbarItem = new SoftwareAssessment.VisioManager.VisioToolBar.AddinToolBarItem();
			this.importToolbarItem.Caption = Global.Import;
			this.importToolbarItem.DocId = docID;
			this.importToolbarItem.AppId = "SoftwareAssessmentAddin";
			this.importToolbarItem.ActionId = "ImportData";
			this.importToolbarItem.FaceId = 122;
			// This must stay in step with InitialiseMenuUI. Each toolbar button copies the
			// caption, ids, FaceId and grouping of the menu entry at the same index.
			toolBarItems[0] = this.importToolbarItem;

			this.findByToolbarItem = new SoftwareAssessment.VisioManager.VisioToolBar.AddinToolBarItem();
			this.findByToolbarItem.Caption = Global.FindBy;
			this.findByToolbarItem.DocId = docID;
			this.findByToolbarItem.AppId = "SoftwareAssessmentAddin";
			this.findByToolbarItem.ActionId = "FindUpgradeWindow";
			this.findByToolbarItem.FaceId = 106;
			this.findByToolbarItem.BeginGroup = true;
			toolBarItems[1] = this.findByToolbarItem;

			this.statusWindowToolbarItem = new SoftwareAssessment.VisioManager.VisioToolBar.AddinToolBarItem();
			this.statusWindowToolbarItem.Caption = Global.StatusWindow;
			this.statusWindowToolbarItem.DocId = docID;
			this.statusWindowToolbarItem.AppId = "SoftwareAssessmentAddin";
			this.statusWindowToolbarItem.ActionId = "StatusWindow";
			this.statusWindowToolbarItem.FaceId = 119;
			toolBarItems[2] = this.statusWindowToolbarItem;

			this.reportWindowToolbarItem = new SoftwareAssessment.VisioManager.VisioToolBar.AddinToolBarItem();
			this.reportWindowToolbarItem.Caption = Global.ReportWindow;
			this.reportWindowToolbarItem.DocId = docID;
			this.reportWindowToolbarItem.AppId = "SoftwareAssessmentAddin";
			this.reportWindowToolbarItem.ActionId = "ReportWindow";
			this.reportWindowToolbarItem.FaceId = 223;
			toolBarItems[3] = this.reportWindowToolbarItem;

			this.helpToolbarItem = new SoftwareAssessment.VisioManager.VisioToolBar.AddinToolBarItem();
			this.helpToolbarItem.Caption = Global.Help;
			this.helpToolbarItem.DocId = docID;
			this.helpToolbarItem.AppId = "SoftwareAssessmentAddin";
			this.helpToolbarItem.ActionId = "Help";
			this.helpToolbarItem.FaceId = 133;
			this.helpToolbarItem.BeginGroup = true;
			toolBarItems[4] = this.helpToolbarItem;

			// All five slots are always filled, and the stored fields point at these same objects,
			// which RefreshUIObject later changes.
			return toolBarItems;
		}

		/// <summary>
		/// This function is used to remove all the UI items
		/// associated with the addin. Addin is not able to
		/// remove the Menu and Toolbar items by itself due to
		/// COM interfaces not functioning when the COM object
		/// is close to destruction.
		/// </summary>
		public void ClearUI()
		{
			// Remove Addin Menu
			if (this.docMenu != null)
			{
				// The fields are not reset to null after removal, so a later RefreshUIObject call
				// still reaches these objects.
				this.docMenu.RemoveAddinMenu();
			}
			// Remove ToolBar
			if(this.docToolbar != null)
			{
				// The toolbar is removed even when the menu was never built, because each check
				// stands on its own.
				this.docToolbar.RemoveAddinToolBar();
			}
		}

		/// <summary>
		/// This function is called whenever a change to Menu 
		/// Object is to be made for the addin.
		/// </summary>
		/// <param name="menuState">string</param>
		public void RefreshUIObject(string menuState)
		{
			try
			{
				// To determine the relevant menu and value for upadating the menu.
				switch(menuState)
				{
					// The state strings must match these literals exactly, including case. Any
					// other value falls through to the refresh calls with no change.
					case "SetStatusWindow":
						this.statusWindowMenuItem.Checked = true;
						this.statusWindowToolbarItem.Checked = true;
						break;
					case "ResetStatusWindow":
						this.statusWindowMenuItem.Checked = false;
						this.statusWindowToolbarItem.Checked = false;
						break;
					// Toggling flips the menu item and the toolbar item on their own. They stay in
					// step only as long as every earlier change went through this method and set
					// both.
					case "ToggleStatus":
						this.statusWindowMenuItem.Checked = !this.statusWindowMenuItem.Checked;
						this.statusWindowToolbarItem.Checked = !this.statusWindowToolbarItem.Checked;
						break;
					case "SetReportWindow":
						this.reportWindowMenuItem.Checked = true;
						this.reportWindowToolbarItem.Checked = true;
						break;
					case "ResetReportWindow":
						this.reportWindowMenuItem.Checked = false;
						this.reportWindowToolbarItem.Checked = false;
						break;
					case "ToggleReport":
						this.reportWindowMenuItem.Checked = !this.reportWindowMenuItem.Checked;
						this.reportWindowToolbarItem.Checked = !this.reportWindowToolbarItem.Checked;
						break;
					case "SetFindWindow":
						this.findByMenuItem.Checked = true;
						this.findByToolbarItem.Checked = true;
						break;
					case "ResetFindWindow":
						this.findByMenuItem.Checked = false;
						this.findByToolbarItem.Checked = false;
						break;
					case "ToggleFind":
						this.findByMenuItem.Checked = !this.findByMenuItem.Checked;
						this.findByToolbarItem.Checked = !this.findByToolbarItem.Checked;
						break;
				}
				// Both refresh calls run for every menuState, including one that matches no case,
				// so an unknown state still redraws the menu and toolbar without changing any
				// item. If BuildUI has not run yet, the fields are null and the resulting
				// exception comes out as a VisioException.
				this.docMenu.UpdateMenu();
				this.docToolbar.UpdateToolBar();
			}
			catch(SoftwareAssessment.VisioManager.VisioException e)
			{
				// A VisioException is rewrapped around its inner exception rather than itself, so
				// callers get the "Update UI" message and lose the message of the caught
				// exception.
				throw new SoftwareAssessment.VisioManager.VisioException("Update UI", e.InnerException);
			}
			catch(Exception e)
			{
				// Any other failure, such as a null item when the UI was never built or was
				// cleared, is wrapped so that callers only need to catch VisioException.
				throw new SoftwareAssessment.VisioManager.VisioException("Update UI", e);
			}
		}
		#endregion
	}
	#endregion
}
