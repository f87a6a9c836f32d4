/*
 * Adds an add-in toolbar to a Visio document's drawing window and removes it again. BuildToolBar
 * clones the custom toolbars of the document or application. If neither has any, it briefly loads
 * a toolbar file to get a set to clone. It then inserts a new toolbar and turns each
 * AddinToolBarItem, including nested SubToolBarItems, into a Visio ToolbarItem through
 * AddToolbarItem and CreateVisioToolBarItem. Each AddinToolBarItem keeps a link to its Visio item
 * so later state changes show live. RemoveAddInToolBar and UpdateToolBar act on the uiObject and
 * visioToolbar stored by the last build.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using Microsoft.Office.Interop.Visio;

namespace SoftwareAssessment.VisioManager
{
    /// <summary>
    /// Use this class to add, show and remove a toolbar at Visio runtime
    /// </summary>
    public class VisioToolBar
    {
        /// <summary>
        /// Visio button State values: -1 shows an item pressed (checked) and 0 released. The
        /// Checked setter and CreateVisioToolBarItem choose between them.
        /// </summary>
        private const short ButtonStateUp = 0;
        private const short ButtonStateDown = -1;

        /// <summary>
        /// Represents a custom toolbar item object
        /// </summary>
        public class AddinToolBarItem
        {
            /// <summary>
            /// Null until AddToolbarItem places the item in Visio. After that, the Checked, Enabled
            /// and BeginGroup setters update the live toolbar item as well as the stored field.
            /// </summary>
            internal ToolbarItem visioToolbarItem;
            private string caption;
            private int docId;
            private string appId;
            private string actionId;
            private bool isChecked;
            private bool isEnabled;
            private bool beginGroup;
            private short faceId;
            private ArrayList subToolBarItems;

            #region Constructor

            /// <summary>
            /// constructor
            /// </summary>
            public AddinToolBarItem()
            {
                caption = string.Empty;
                // DocId is only stored. AddToolbarItem uses the ID of the document passed to
                // BuildToolBar, so this value never reaches the item's arguments.
                docId = -1;
                appId = string.Empty;
                actionId = string.Empty;
                isEnabled = true;
                faceId = -1;
            }

            #endregion
            #region Properties

            /// <summary>
            /// the caption of custom toolbar item
            /// </summary>
            public string Caption
            {
                set
                {
                    caption = value;
                }
                get
                {
                    return caption;
                }
            }


            /// <summary>
            /// the Id of Document on which toolbar will add
            /// </summary>
            public int DocId
            {
                set
                {
                    docId = value;
                }
                get
                {
                    return docId;
                }
            }

            /// <summary>
            /// the Id of visio application on which toolbar will add
            /// </summary>
            public string AppId
            {
                set
                {
                    appId = value;
                }
                get
                {
                    return appId;
                }
            }

            /// <summary>
            /// the action id passed to the add-in when the item is pressed
            /// </summary>
            public string ActionId
            {
                set
                {
                    actionId = value;
                }
                get
                {
                    return actionId;
                }
            }

            /// <summary>
            /// the check state of toolbar item
            /// </summary>
            public bool Checked
            {
                // Setting Checked after the toolbar is built presses or releases the live button
                // without rebuilding.
                set
                {
                    isChecked = value;
                    if (visioToolbarItem != null)
                    {
                        if (isChecked)
                            visioToolbarItem.State = ButtonStateDown;
                        else
                            visioToolbarItem.State = ButtonStateUp;
                    }
                }
                get
                {
                    return isChecked;
                }
            }

            /// <summary>
            /// the enable state of toolbar item
            /// </summary>
            public bool Enabled
            {
                set
                {
                    isEnabled = value;
                    if (visioToolbarItem != null)
                    {
                        visioToolbarItem.Enabled = isEnabled;
                    }
                }
                get
                {
                    return isEnabled;
                }
            }

            /// <summary>
            /// the BeginGroup state of toolbar item
            /// </summary>
            public bool BeginGroup
            {
                set
                {
                    beginGroup = value;
                    if (visioToolbarItem != null)
                    {
                        visioToolbarItem.BeginGroup = beginGroup;
                    }
                }
                get
                {
                    return beginGroup;
                }
            }

            /// <summary>
            /// the icon id of toolbar item
            /// </summary>
            public short FaceId
            {
                // Caption and FaceId are read only while the item is built; later changes are kept
                // here but do not reach Visio.
                set
                {
                    faceId = value;
                }
                get
                {
                    return faceId;
                }
            }

            /// <summary>
            /// the sub items of toolbar item
            /// </summary>
            public ArrayList SubToolBarItems
            {
                // Any non-null list, even an empty one, turns this item into a parent without an
                // action in AddToolbarItem. Every element must be an AddinToolBarItem, or the cast
                // there throws.
                set
                {
                    subToolBarItems = value;
                }
                get
                {
                    return subToolBarItems;
                }
            }

            #endregion

        }

        /// <summary>
        /// Both are set by BuildToolBar and read by RemoveAddinToolBar and UpdateToolBar. A later
        /// build replaces visioToolbar, so only the newest toolbar can be removed.
        /// </summary>
        private UIObject uiObject;
        private Toolbar visioToolbar;

        #region Events

        /// <summary>
        /// Set up a Visio toolbar item with the given caption, action and state
        /// </summary>
        /// <param name="visioToolBarItem"></param>
        public static void CreateVisioToolBarItem(ToolbarItem visioToolBarItem, string caption, int docId, string appId, string actionId, bool isChecked, bool isEnabled, bool beginGroup, short faceId)
        {
            // Public, so it can be used on any ToolbarItem; a null item is ignored.
            if (visioToolBarItem == null)
                return;

            StringBuilder args = null;

            visioToolBarItem.Caption = caption;

            // An action is attached only when docId is 0 or more and both ids are non-empty. For
            // example, docId 2, appId "X" and actionId "Run" give "/doc=2 /app=X /cmd=Run". Parent
            // items pass -1 and empty strings and get none.
            if ((docId >= 0) && !String.IsNullOrEmpty(appId) && !String.IsNullOrEmpty(actionId))
            {
                args = new StringBuilder();
                args.Append("/doc=");
                args.Append(docId);
                args.Append(" ");

                args.Append("/app=");
                args.Append(appId);
                args.Append(" ");

                args.Append("/cmd=");
                args.Append(actionId);

                // Pressing the item then runs the QueueMarkerEvent add-on with that argument
                // string.
                visioToolBarItem.AddOnName = "QueueMarkerEvent";
                visioToolBarItem.AddOnArgs = args.ToString();
            }

            visioToolBarItem.BeginGroup = beginGroup;

            // State is written only when checked; an unchecked item keeps the State a new Visio
            // item starts with.
            if (isChecked)
                visioToolBarItem.State = ButtonStateDown;

            visioToolBarItem.Enabled = isEnabled;

            visioToolBarItem.FaceID = faceId;

        }

        /// <summary>
        /// the toolbar build method
        /// </summary>
        /// <param name="visioDocument"></param>
        /// <param name="toolBarCaption"></param>
        /// <param name="visioToolBarItems"></param>
        public void BuildToolBar(Document visioDocument, string toolBarCaption, AddinToolBarItem[] visioToolBarItems, string toolBarFileName)
        {
            try
            {
                // A null document or item array returns silently with no toolbar added.
                if (visioDocument == null)
                {
                    return;
                }

                if (visioToolBarItems == null)
                {
                    return;
                }

                // Clones the document's custom toolbars, else the application's. There is no
                // built-in fallback here; the toolbar file below is used instead.
                if (visioDocument.CustomToolbars != null)
                {
                    uiObject = visioDocument.CustomToolbars.Clone;
                }
                else if (visioDocument.Application.CustomToolbars != null)
                {
                    uiObject = visioDocument.Application.CustomToolbars.Clone;
                }

                if (uiObject == null)
                {
                    // When neither set exists, the file is loaded as the application's custom
                    // toolbars just long enough to clone it. CustomToolbarsFile is then set back
                    // to an empty string. File.Exists is false for a missing file or a null name,
                    // so that step is then skipped.
                    if (File.Exists(toolBarFileName))
                    {

                        visioDocument.Application.CustomToolbarsFile = toolBarFileName;
                        if (visioDocument.Application.CustomToolbars != null)
                        {
                            uiObject = visioDocument.Application.CustomToolbars.Clone;
                        }
                        visioDocument.Application.CustomToolbarsFile = "";
                    }

                    // With still no set to add to, the method returns without creating a toolbar.
                    if (uiObject == null)
                    {
                        return;
                    }

                }

                ToolbarSets toolbarSets = uiObject.ToolbarSets;

                // Only the drawing-window toolbar set is changed.
                ToolbarSet toolbarSet = toolbarSets.get_ItemAtID((int)VisUIObjSets.visUIObjSetDrawing);

                Toolbars toolbars = toolbarSet.Toolbars;

                // AddAt(Count - 1) places the toolbar before the last existing one. With 4
                // toolbars it goes to index 3, and the old fourth toolbar follows it.
                visioToolbar = toolbars.AddAt(toolbars.Count - 1);
                visioToolbar.Caption = toolBarCaption;
                ToolbarItems toolbarItems = visioToolbar.ToolbarItems;
                for (int toolbarItemsIndex = 0; toolbarItemsIndex < visioToolBarItems.Length; toolbarItemsIndex++)
                {
                    // Each entry is replaced by AddToolbarItem's return value, which is the same
                    // object, now linked to its Visio item.
                    visioToolBarItems[toolbarItemsIndex] = AddToolbarItem(visioDocument.ID, visioToolBarItems[toolbarItemsIndex], toolbarItems);
                }
                // The clone changes nothing until it is assigned to the document; UpdateUI then
                // makes the new toolbar visible.
                visioDocument.SetCustomToolbars(uiObject);
                uiObject.UpdateUI();
            }
            catch (VisioException ex)
            {
                // Both catch blocks rethrow a VisioException with the same message. For a caught
                // VisioException, only its inner exception is passed on as the cause.
                throw new VisioException("Addin build toolbar failed", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new VisioException("Addin build toolbar failed", ex);
            }
        }

        /// <summary>
        /// method to add toolbar item
        /// </summary>
        /// <param name="docId"></param>
        /// <param name="nextToolbarItem"></param>
        /// <param name="toolbarItems"></param>
        /// <returns></returns>
        private AddinToolBarItem AddToolbarItem(int docId, AddinToolBarItem nextToolbarItem, ToolbarItems toolbarItems)
        {
            ToolbarItem toolbarItem = null;
            // A parent is added with docId -1 and empty ids, so it gets no action. Its children
            // are then added recursively into the parent's own ToolbarItems, to any depth.
            if (nextToolbarItem.SubToolBarItems != null)
            {
                toolbarItem = toolbarItems.Add();
                nextToolbarItem.visioToolbarItem = toolbarItem;
                CreateVisioToolBarItem(toolbarItem, nextToolbarItem.Caption, -1, string.Empty, string.Empty, nextToolbarItem.Checked, nextToolbarItem.Enabled, nextToolbarItem.BeginGroup, nextToolbarItem.FaceId);

                for (int subToolbarItemsIndex = 0; subToolbarItemsIndex < nextToolbarItem.SubToolBarItems.Count; subToolbarItemsIndex++)
                {

                    nextToolbarItem.SubToolBarItems[subToolbarItemsIndex] = AddToolbarItem(docId, (AddinToolBarItem)nextToolbarItem.SubToolBarItems[subToolbarItemsIndex], toolbarItem.ToolbarItems);
               }
            }
            else
            {
                toolbarItem = toolbarItems.Add();
                nextToolbarItem.visioToolbarItem = toolbarItem;
                // A leaf gets the document ID passed down from BuildToolBar together with its own
                // AppId and ActionId.
                CreateVisioToolBarItem(toolbarItem, nextToolbarItem.Caption, docId, nextToolbarItem.AppId, nextToolbarItem.ActionId, nextToolbarItem.Checked, nextToolbarItem.Enabled, nextToolbarItem.BeginGroup, nextToolbarItem.FaceId);
            }
            return nextToolbarItem;
        }

        /// <summary>
        /// remove the addin toolbar from Visio
        /// </summary>
        public void RemoveAddinToolBar()
        {
            if (visioToolbar != null)
            {
                // Deletes the toolbar from the cloned UIObject and clears the field, so a repeated
                // call does nothing; the display is then refreshed.
                visioToolbar.Delete();
                visioToolbar = null;
                if (uiObject != null)
                    UpdateToolBar();
            }
        }

        /// <summary>
        /// Redraws Visio's toolbars from the stored UIObject. It does nothing before BuildToolBar
        /// has produced one.
        /// </summary>
        public void UpdateToolBar()
        {
            if (uiObject != null)
                uiObject.UpdateUI();
        }

        #endregion

    }
}
