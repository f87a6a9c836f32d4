/*
 * Adds an add-in menu to a Visio document's drawing window and removes it again. BuildMenu clones
 * the menus already in effect and inserts a new top-level menu into the copy. It then turns each
 * AddinMenuItem, including nested SubmenuItems, into a Visio MenuItem through AddMenuItem and
 * CreateVisioMenuItem, and assigns the copy back to the document. Each AddinMenuItem keeps a link
 * to its Visio item, so later changes to Enabled, Checked or BeginGroup show on the live menu.
 * BuildMenu must run first: RemoveAddinMenu and UpdateMenu work only on the uiObject and visioMenu
 * that it stores.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using Microsoft.Office.Interop.Visio;

namespace SoftwareAssessment.VisioManager {
    /// <summary>
    /// Use this class to add, show and remove a menu at Visio runtime
    /// </summary>
    public class VisioMenu {
        /// <summary>
        /// Visio button State values: -1 shows an item pressed (checked) and 0 released. The
        /// Checked setter and CreateVisioMenuItem choose between them.
        /// </summary>
        private const short ButtonStateUp = 0;
        private const short ButtonStateDown = -1;

        /// <summary>
        /// Represents a custom menu item object
        /// </summary>
        public class AddinMenuItem {
            /// <summary>
            /// Set by AddMenuItem when the item is placed in Visio. Until then it is null, and the
            /// Enabled, Checked and BeginGroup setters only store the value. After that they also
            /// push it to the live item.
            /// </summary>
            internal MenuItem visioMenuItem;
            private string _caption;
            private int _docId;
            private string _appId;
            private string _actionId;
            private bool _isChecked;
            private bool _isEnabled;
            private bool _beginGroup;
            private short _faceId;
            private ArrayList _submenuItems;

            #region Constructor

            /// <summary>
            /// constructor
            /// </summary>
            public AddinMenuItem() {
                _caption = string.Empty;
                // DocId is only stored here. AddMenuItem uses the ID of the document passed to
                // BuildMenu instead.
                _docId = -1;
                _appId = string.Empty;
                _actionId = string.Empty;
                _isEnabled = true;
                _faceId = -1;
            }

            #endregion
            #region Properties
            /// <summary>
            /// The caption of custom menu item
            /// </summary>
            public string Caption {
                set {
                    _caption = value;
                }
                get {
                    return _caption;
                }
            }

            /// <summary>
            /// The Id of Document on which menu will add
            /// </summary>
            public int DocId {
                set {
                    _docId = value;
                }
                get {
                    return _docId;
                }
            }

            /// <summary>
            /// The Id of visio application on which menu will add
            /// </summary>
            public string AppId {
                set {
                    _appId = value;
                }
                get {
                    return _appId;
                }
            }

            /// <summary>
            /// Action Id
            /// </summary>
            public string ActionId {
                set {
                    _actionId = value;
                }
                get {
                    return _actionId;
                }
            }

            /// <summary>
            /// the enable state of menu item
            /// </summary>
            public bool Enabled {
                set {
                    _isEnabled = value;
                    if (visioMenuItem != null) {
                        visioMenuItem.Enabled = _isEnabled;
                    }
                }
                get {
                    return _isEnabled;
                }
            }

            /// <summary>
            /// the check state of menu item
            /// </summary>
            public bool Checked {
                // Changing Checked after BuildMenu switches the live item's State between
                // ButtonStateDown and ButtonStateUp, so a toggle shows without rebuilding the
                // menu.
                set {
                    _isChecked = value;
                    if (visioMenuItem != null) {
                        if (_isChecked)
                            visioMenuItem.State = ButtonStateDown;
                        else
                            visioMenuItem.State = ButtonStateUp;
                    }
                }
                get {
                    return _isChecked;
                }
            }

            /// <summary>
            /// the BeginGroup state of menu item
            /// </summary>
            public bool BeginGroup {
                set {
                    _beginGroup = value;
                    if (visioMenuItem != null) {
                        visioMenuItem.BeginGroup = _beginGroup;
                    }
                }
                get {
                    return _beginGroup;
                }
            }

            /// <summary>
            /// the icon id of menu item
            /// </summary>
            public short FaceId {
                // Caption and FaceId are read only while the item is built, so setting them
                // afterwards does not reach the live item.
                set {
                    _faceId = value;
                }
                get {
                    return _faceId;
                }
            }

            /// <summary>
            /// Array List of SubmenuItems
            /// </summary>
            public ArrayList SubmenuItems {
                // Any non-null list, even an empty one, makes AddMenuItem treat this item as a
                // parent with no action. Its elements must be AddinMenuItem instances, or the cast
                // there throws.
                set {
                    _submenuItems = value;
                }
                get {
                    return _submenuItems;
                }
            }

            #endregion
        }

        /// <summary>
        /// Both are set by BuildMenu: uiObject is the cloned menu set given to the document, and
        /// visioMenu is the menu added to it. A later BuildMenu call replaces both, so
        /// RemoveAddinMenu then deletes only the newest menu.
        /// </summary>
        private UIObject uiObject;
        private Menu visioMenu;

        /// <summary>
        /// Add a custom menu item to Visio
        /// </summary>
        /// <param name="visioMenuItem"></param>
        private static void CreateVisioMenuItem(MenuItem visioMenuItem, string caption, int docId, string appId, string actionId, bool isChecked, bool isEnabled, bool beginGroup, short faceId) {

            StringBuilder args = null;

            visioMenuItem.Caption = caption;

            // An action is attached only when all three values are present. For example, docId 3,
            // appId "X" and actionId "Open" give the arguments "/doc=3 /app=X /cmd=Open". Parent
            // items pass -1 and empty strings, so they get no action.
            if ((docId >= 0) && !string.IsNullOrEmpty(appId) && !string.IsNullOrEmpty(actionId)) {
                args = new StringBuilder();
                args.Append("/doc=");
                args.Append(docId);
                args.Append(" ");

                args.Append("/app=");
                args.Append(appId);
                args.Append(" ");

                args.Append("/cmd=");
                args.Append(actionId);

                // Choosing the item then runs the QueueMarkerEvent add-on with that argument
                // string.
                visioMenuItem.AddOnName = "QueueMarkerEvent";
                visioMenuItem.AddOnArgs = args.ToString();
            }

            visioMenuItem.BeginGroup = beginGroup;

            // State is written only for checked items; an unchecked item keeps whatever State a
            // new Visio item starts with.
            if (isChecked)
                visioMenuItem.State = ButtonStateDown;

            visioMenuItem.Enabled = isEnabled;

            visioMenuItem.FaceID = faceId;

        }

        /// <summary>
        /// Add a custom menu (provided as argument) to specific Visio document
        /// </summary>
        /// <param name="visioDocument"></param>
        /// <param name="menuCaption"></param>
        /// <param name="visioMenuItems"></param>
        public void BuildMenu(Document visioDocument, string menuCaption, AddinMenuItem[] visioMenuItems) {
            try {
                // A null document or item array returns silently and leaves uiObject and visioMenu
                // as they were.
                if (visioDocument == null) {
                    return;
                }

                if (visioMenuItems == null) {
                    return;
                }

                // Starts from a clone of the document's custom menus, else the application's, else
                // the built-in set. The add-in menu is therefore added alongside the menus already
                // in effect.
                if (visioDocument.CustomMenus != null) {
                    uiObject = visioDocument.CustomMenus.Clone;
                } else if (visioDocument.Application.CustomMenus != null) {
                    uiObject = visioDocument.Application.CustomMenus.Clone;
                } else {
                    uiObject = visioDocument.Application.BuiltInMenus.Clone;
                }

                if (uiObject == null) {
                    return;
                }

                MenuSets visioMenuSets = uiObject.MenuSets;
                // Only the drawing-window menu set is changed.
                MenuSet visioMenuSet = visioMenuSets.get_ItemAtID((int)VisUIObjSets.visUIObjSetDrawing);

                Menus visioMenus = visioMenuSet.Menus;
                // AddAt(Count - 1) inserts the menu before the last existing one. With 6 menus it
                // goes to index 5, and the former sixth menu moves after it.
                visioMenu = visioMenus.AddAt(visioMenus.Count - 1);
                visioMenu.Caption = menuCaption;

                MenuItems menuItems = visioMenu.MenuItems;

                for (int menuItemsIndex = 0; menuItemsIndex < visioMenuItems.Length; menuItemsIndex++) {
                    // Each entry is written back with what AddMenuItem returns, which is the same
                    // instance, now linked to its Visio item.
                    visioMenuItems[menuItemsIndex] = AddMenuItem(visioDocument.ID, visioMenuItems[menuItemsIndex], menuItems);
                }

                // The cloned set takes effect only once it is assigned to the document; UpdateUI
                // then refreshes what Visio shows.
                visioDocument.SetCustomMenus(uiObject);
                uiObject.UpdateUI();
            } catch (VisioException ex) {
                // Both catch blocks rethrow a VisioException with the same message. For a caught
                // VisioException, only its inner exception is kept as the cause.
                throw new VisioException("Addin build menu failed", ex.InnerException);
            } catch (Exception ex) {
                throw new VisioException("Addin build menu failed", ex);
            }
        }

        /// <summary>
        /// Helper method to add bottom level menu items
        /// </summary>
        /// <param name="docId"></param>
        /// <param name="nextMenuItem"></param>
        /// <param name="menuItems"></param>
        private AddinMenuItem AddMenuItem(int docId, AddinMenuItem nextMenuItem, MenuItems menuItems) {
            MenuItem menuItem = null;
            // A non-null SubmenuItems list makes this item a parent. It gets docId -1 and empty
            // ids, so no action is attached, and its children are added recursively under its own
            // MenuItems, to any depth.
            if (nextMenuItem.SubmenuItems != null) {
                menuItem = menuItems.Add();
                nextMenuItem.visioMenuItem = menuItem;
                CreateVisioMenuItem(menuItem, nextMenuItem.Caption, -1, string.Empty, string.Empty, nextMenuItem.Checked, nextMenuItem.Enabled, nextMenuItem.BeginGroup, nextMenuItem.FaceId);

                for (int subMenuItemsIndex = 0; subMenuItemsIndex < nextMenuItem.SubmenuItems.Count; subMenuItemsIndex++) {
                    nextMenuItem.SubmenuItems[subMenuItemsIndex] = AddMenuItem(docId, (AddinMenuItem)nextMenuItem.SubmenuItems[subMenuItemsIndex], menuItem.MenuItems);
                }
            } else {
                menuItem = menuItems.Add();
                nextMenuItem.visioMenuItem = menuItem;
                // A leaf gets the document ID passed down from BuildMenu, not its own DocId.
                CreateVisioMenuItem(menuItem, nextMenuItem.Caption, docId, nextMenuItem.AppId, nextMenuItem.ActionId, nextMenuItem.Checked, nextMenuItem.Enabled, nextMenuItem.BeginGroup, nextMenuItem.FaceId);
            }
            return nextMenuItem;
        }

        /// <summary>
        /// Remove the addin custom menu from Visio
        /// </summary>
        public void RemoveAddinMenu() {
            if (visioMenu != null) {
                // Deletes the menu from the cloned UIObject. Clearing the field makes a second
                // call do nothing, and UpdateMenu refreshes the display.
                visioMenu.Delete();
                visioMenu = null;
                if (uiObject != null)
                    UpdateMenu();
            }
        }

        /// <summary>
        /// The method of updating menu and making it visiable in Visio
        /// </summary>
        public void UpdateMenu() {
            // Refreshes Visio's display from the stored UIObject; before BuildMenu has run it does
            // nothing.
            if (uiObject != null)
                uiObject.UpdateUI();
        }
    }
}
