/*
 * Lets the user pick criteria from two check-box trees and applies them to a Visio document. Load
 * builds the upgrade tree from the XML configuration file and the find tree from shape properties
 * on every page, and the radio buttons switch which tree is shown. Check and select events both
 * lead to SelectNode or DeselectNode, which keep one checked leaf per root and record it in
 * formulaTable (find) or upgradeTable (upgrade). Each recorded find change rebuilds a ShapeSheet
 * IF formula, writes it as FindByCriteria and counts shapes whose User.FindByStatus reads 1, while
 * the link passes the upgrade selection to the document's upgrade logic. VisioDoc must be set
 * before the form loads, and SoftwareAssessmentDocument before the link is clicked.
 */
namespace SoftwareAssessment
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Data;
	using System.Globalization;
	using System.IO;
	using System.Text;
	using System.Windows.Forms;
	using System.Xml;

	using Visio = Microsoft.Office.Interop.Visio;
    using SoftwareAssessment.VisioManager;
	using SoftwareAssessment.UtilityManager;

	/// <summary>
	///	The form displays Find By and Upgrade selection of user
	/// </summary>
	public class FormFindBy : Form
	{

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public FormFindBy()
		{
			try
			{                
				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();
				this.treeViewUpgrade.CheckBoxes = true;

				// Both arrow images are optional: a missing file leaves the field null, and the
				// PictureBox then shows no image in either mode.
				if(File.Exists(Global.ImageArrow))
				{
					arrowImg = Image.FromFile(Global.ImageArrow);
				}
				if(File.Exists(Global.ImageDisabledArrow))
				{
					disabledArrowImg = Image.FromFile(Global.ImageDisabledArrow);
				}
			}
            catch (VisioException visioException)
            {
                // Rewrapping keeps only the inner exception of a caught VisioException, so callers
                // see one level of wrapping whatever was thrown.
                throw new VisioException(string.Empty, visioException.InnerException);
            }
            catch (Exception exception)
            {
                throw new VisioException(string.Empty, exception);
            }
		}
		#endregion

		#region Method's
      
		/// <summary>
		/// Dispose method called while closing the form
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			// The images were loaded with Image.FromFile in the constructor and are held only by
			// this form, so they are released here along with the designer components.
			if( disposing && arrowImg != null ) arrowImg.Dispose();
			if( disposing && disabledArrowImg != null ) disabledArrowImg.Dispose();
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormFindBy));
      this.treeViewUpgrade = new System.Windows.Forms.TreeView();
      this.rbFindBy = new System.Windows.Forms.RadioButton();
      this.rbUpgrade = new System.Windows.Forms.RadioButton();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.picBoxUpgrade = new System.Windows.Forms.PictureBox();
      this.linkLabel1 = new System.Windows.Forms.LinkLabel();
      this.treeViewFind = new System.Windows.Forms.TreeView();
      ((System.ComponentModel.ISupportInitialize)(this.picBoxUpgrade)).BeginInit();
      this.SuspendLayout();
      // 
      // treeViewUpgrade
      // 
      this.treeViewUpgrade.CheckBoxes = true;
      resources.ApplyResources(this.treeViewUpgrade, "treeViewUpgrade");
      this.treeViewUpgrade.Name = "treeViewUpgrade";
      this.treeViewUpgrade.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterCheck);
      this.treeViewUpgrade.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
      // 
      // rbFindBy
      // 
      resources.ApplyResources(this.rbFindBy, "rbFindBy");
      this.rbFindBy.Checked = true;
      this.rbFindBy.ForeColor = System.Drawing.Color.DarkBlue;
      this.rbFindBy.Name = "rbFindBy";
      this.rbFindBy.TabStop = true;
      this.rbFindBy.UseVisualStyleBackColor = true;
      this.rbFindBy.CheckedChanged += new System.EventHandler(this.rbFindBy_CheckedChanged);
      // 
      // rbUpgrade
      // 
      resources.ApplyResources(this.rbUpgrade, "rbUpgrade");
      this.rbUpgrade.ForeColor = System.Drawing.Color.DarkBlue;
      this.rbUpgrade.Name = "rbUpgrade";
      this.rbUpgrade.TabStop = true;
      this.rbUpgrade.UseVisualStyleBackColor = true;
      // 
      // groupBox1
      // 
      this.groupBox1.BackColor = System.Drawing.Color.LightSteelBlue;
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.ForeColor = System.Drawing.Color.DarkBlue;
      this.label1.Name = "label1";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.ForeColor = System.Drawing.Color.DarkBlue;
      this.label2.Name = "label2";
      // 
      // picBoxUpgrade
      // 
      resources.ApplyResources(this.picBoxUpgrade, "picBoxUpgrade");
      this.picBoxUpgrade.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
      this.picBoxUpgrade.Name = "picBoxUpgrade";
      this.picBoxUpgrade.TabStop = false;
      // 
      // linkLabel1
      // 
      resources.ApplyResources(this.linkLabel1, "linkLabel1");
      this.linkLabel1.DisabledLinkColor = System.Drawing.Color.Black;
      this.linkLabel1.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
      this.linkLabel1.Name = "linkLabel1";
      this.linkLabel1.TabStop = true;
      this.linkLabel1.UseWaitCursor = true;
      this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
      // 
      // treeViewFind
      // 
      this.treeViewFind.CheckBoxes = true;
      resources.ApplyResources(this.treeViewFind, "treeViewFind");
      this.treeViewFind.Name = "treeViewFind";
      this.treeViewFind.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterCheck);
      this.treeViewFind.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
      // 
      // FormFindBy
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(240)))), ((int)(((byte)(252)))));
      this.Controls.Add(this.treeViewFind);
      this.Controls.Add(this.linkLabel1);
      this.Controls.Add(this.picBoxUpgrade);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.groupBox1);
      this.Controls.Add(this.rbUpgrade);
      this.Controls.Add(this.rbFindBy);
      this.Controls.Add(this.treeViewUpgrade);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "FormFindBy";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.Load += new System.EventHandler(this.FrmFindBy_Load);
      ((System.ComponentModel.ISupportInitialize)(this.picBoxUpgrade)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Event triggered after selecting tree view
		/// </summary>
		/// <param name="sender">sender object</param>
		/// <param name="e">event argument</param>
		private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			try
			{
				// checkedOccured is true while SelectNode or DeselectNode is changing Checked on
				// other nodes; those changes raise tree events again, and the guard stops them
				// from re-entering.
				if(!checkedOccured)
				{
					// Selecting a node's label toggles it: an unchecked node is selected and a
					// checked one deselected, so a click on the text acts like a click on its box.
					if(!e.Node.Checked)
					{
						this.SelectNode(e.Node);
					}
					else
					{
						this.DeselectNode(e.Node);
					}
				}
			}
            catch (VisioException visioException)
            {
                // Event handlers report failures through HandleExceptions instead of rethrowing,
                // since no code of this form is above them to catch an exception.
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), visioException.InnerException);
            }
            catch (Exception exception)
            {
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), exception);
            }
		}

		/// <summary>
		/// Event triggered after checking the tree view nodes
		/// </summary>
		/// <param name="sender">sender object</param>
		/// <param name="e">event argument</param>
		private void treeView_AfterCheck(object sender, TreeViewEventArgs e)
		{
			
			try
			{
				if(!checkedOccured)
				{
					// AfterCheck reports the new state, so the test is the reverse of AfterSelect:
					// a node that is now checked is selected.
					if(e.Node.Checked)
					{
						this.SelectNode(e.Node);
					}
					else
					{
						this.DeselectNode(e.Node);
					}
				}
			}
            catch (VisioException visioException)
            {
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), visioException.InnerException);
            }
            catch (Exception exception)
            {
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), exception);
            }
		}

		/// <summary>
		/// Find By check box checked changed event 
		/// </summary>
		/// <param name="sender">sender object</param>
		/// <param name="e">event argument</param>
		private void rbFindBy_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				// rbChangeOccured tells SelectNode and DeselectNode that checks are being
				// restored, not chosen, so they leave both tables alone and skip the formula; the
				// finally block clears it even on failure.
				rbChangeOccured = true;
	        
				// Both radio buttons have the form as parent, so choosing Upgrade also unchecks
				// rbFindBy and raises this event, which then takes the else branch; only this
				// button's event is wired.
				if(this.rbFindBy.Checked)
				{
					// The find tree is rebuilt from the current shapes each time Find By is
					// chosen, so the TreeNode objects held in formulaTable no longer belong to it.
					this.LoadFindTreeView();
					this.picBoxUpgrade.Image = this.disabledArrowImg;
					this.linkLabel1.Enabled = false;
					this.treeViewFind.Visible = true;
					this.treeViewUpgrade.Visible = false;

					Hashtable newTable = new Hashtable();
					TreeNode oldNode ;
					TreeNode parentNode;
					TreeNode newNode ;
					// Each saved choice is matched back by root name (its key) and leaf text,
					// through the Name set on nodes in LoadFindTreeView. Setting Checked raises
					// AfterCheck, which runs SelectNode to check the ancestors. Entries whose root
					// or value is gone are not copied and so are dropped. Example: key "X" holding
					// leaf "V1" maps to the new Nodes["X"].Nodes["V1"] if the shapes still have
					// it.
					foreach(string key in this.formulaTable.Keys)
					{
						oldNode = (TreeNode)this.formulaTable[key];
						parentNode = this.treeViewFind.Nodes[key];
						if(parentNode != null)
						{
							newNode = parentNode.Nodes[oldNode.Text];
							if(newNode != null)
							{
								newNode.Checked = true;
								newTable.Remove(key);
								newTable.Add(key,newNode);	
							}
						}
					}
					this.formulaTable = newTable;

				}
				else
				{  
					// Upgrade mode keeps upgradeTable and the upgrade tree's checks as they were;
					// nothing is rebuilt.
					this.picBoxUpgrade.Image = this.arrowImg;
					this.linkLabel1.Enabled = true;
					this.treeViewFind.Visible = false;
					this.treeViewUpgrade.Visible = true;
				}
			}
            catch (VisioException visioException)
            {
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), visioException.InnerException);
            }
            catch (Exception exception)
            {
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), exception);
            }
			finally
			{
					rbChangeOccured= false;
			}

		}

		/// <summary>
		/// Load event of the form
		/// </summary>
		/// <param name="sender">sender object</param>
		/// <param name="e">event argument</param>
		private void FrmFindBy_Load(object sender, EventArgs e)
		{					
			try
			{
				XmlDocument configXmlDoc = new XmlDocument();
				// The form opens in Find By mode, because rbFindBy is checked in the designer, so
				// the upgrade tree starts hidden and the arrow disabled.
				this.picBoxUpgrade.Image = disabledArrowImg;
				this.treeViewUpgrade.Visible = false;

				// Without the configuration file the upgrade tree stays empty, and if validation
				// fails it gets a single node with the InvalidXml text; the find tree is built in
				// either case.
				if(File.Exists(Global.ConfigFile))
				{
					configXmlDoc.Load(Global.ConfigFile);

					if(Global.ValidateXml(configXmlDoc))
					{
						// Each ApplicationType element becomes a root named by its Name attribute,
						// and each of its children becomes a node under that root.
						XmlNodeList applicationNodeList= Global.ReadXmlNodes(configXmlDoc,"//SoftwareAssessment//Applications//ApplicationType");		
		      		        	
						foreach(XmlNode XmlNode in applicationNodeList)
						{
							string strNodeName = Global.ReadXmlAttributeValue(XmlNode,"Name");
							TreeNode rootNode = treeViewUpgrade.Nodes.Add(strNodeName);																						

							if(XmlNode.HasChildNodes)
							{
								XmlNodeList childNodeList=XmlNode.ChildNodes;
								foreach(XmlNode childXmlNode in childNodeList)
								{	
									string childNodeName = Global.ReadXmlAttributeValue(childXmlNode,"Name");								
									TreeNode childNode = rootNode.Nodes.Add(childNodeName);									
                                    // A BitType child adds a third level: its own children are the
                                    // selectable leaves and are keyed Type\BitType\Leaf, while any
                                    // other child is itself the leaf, keyed Type\Child. Example:
                                    // type "A", bit node "32 bit" and leaf "V2" give the key "A\32
                                    // bit\V2".
                                    if (childXmlNode.Name == "BitType")
                                    {
                                        XmlNodeList subChildNodeList = childXmlNode.ChildNodes;
                                        foreach (XmlNode subChildXmlNode in subChildNodeList)
                                        {
                                            string subChildNodeName = Global.ReadXmlAttributeValue(subChildXmlNode, "Name");                                        
                                            TreeNode subChildNode = childNode.Nodes.Add(subChildNodeName);

                                            // Hashtable.Add throws on a repeated key, so two
                                            // configuration entries with the same path stop the
                                            // load there, and the catch below reports the error.
                                            this.softwareList.Add(strNodeName + @"\" + childNodeName + @"\" + subChildNodeName, subChildNode);
                                            }
                                    }
                                    else
                                    {
                                        this.softwareList.Add(strNodeName + @"\" + childNodeName, childNode);
								}
								}
							}						
						}
					}
					else
					{
						treeViewUpgrade.Nodes.Add(Global.GetResourceString("InvalidXml"));
					}
				}

				// LoadFindTreeView reads _visioDoc.Pages, so VisioDoc must be set before the form
				// loads.
				this.LoadFindTreeView();				
			}
            catch (VisioException visioException)
            {
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), visioException.InnerException);
            }
            catch (Exception exception)
            {
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), exception);
			}
		}

		/// <summary>
		/// Call to perform upgradation of the selected software on the visio
		/// </summary>
		/// <param name="sender">sender object</param>
		/// <param name="e">event argument</param>
		private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{            
			try
			{
				// Clicks are ignored unless Upgrade mode is on.
				if(!rbUpgrade.Checked)
				{
					return;
				}
		  
				if(this.upgradeTable.Count == 0)
				{
					MessageBox.Show(Global.GetResourceString("SelectOption"));
				}
				else
				{                    
					// upgradeTable maps each application type name to its checked leaf TreeNode;
					// _softwareAssessmentDocument is set only through SoftwareAssessmentDocument.
					this._softwareAssessmentDocument.DocUpgrade.UpgradationScenarios(upgradeTable);					
				}
			}
            catch (VisioException visioException)
            {
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), visioException.InnerException);
			}
            catch (Exception exception)
			{
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), exception);
			}
		}

		/// <summary>
		/// Select the selected node based upon the radio button 
		/// </summary>
		/// <param name="selectedNode">selected node</param>
		private void SelectNode(TreeNode selectedNode)
		{
			try
			{
				// Set first, so the Checked changes below, which raise AfterCheck, are ignored by
				// the tree handlers; the finally block resets it.
				checkedOccured = true;
			
				string softwareName = string.Empty;
				//Select the parent and node
				TreeNode parentNode;
				parentNode = selectedNode.Parent;
			
				if(selectedNode.FullPath != null)
				{
					// FullPath joins node texts with the tree's path separator, a backslash by
					// default, so element 0 is the root node's text and serves as the key in both
					// tables.
					softwareName = selectedNode.FullPath.Split('\\')[0];
				}
			
				// In Upgrade mode only one version per application type may be checked, so every
				// catalogue node under the same type, and its ancestors, is cleared first, and so
				// is the type's entry in upgradeTable; a checked leaf is added back below.
				if(this.rbUpgrade.Checked)
				{		
					if(!rbChangeOccured) this.upgradeTable.Remove(softwareName);
					foreach (string key in this.softwareList.Keys)
					{
						// The trailing backslash stops a type whose name only begins with another
						// type's name from matching: choosing under "A" does not clear keys under
						// "AB".
						if (key.StartsWith(softwareName + @"\"))
						{
							TreeNode currNode;
							currNode = (TreeNode) this.softwareList[key];

							while (currNode != null)
							{
								currNode.Checked = false;
								currNode = currNode.Parent;
							}
						}
					}
				}
				else
				{
					// In Find By mode only the siblings are cleared, which leaves one checked
					// value per root; a root node has no parent, so nothing is cleared for it.
					if(parentNode != null)
					{
						foreach(TreeNode node in parentNode.Nodes)
						{
							node.Checked = false;				
						}
					}
				}
				//Set all the parents of the node checked
				selectedNode.Checked = true;

				// Ancestors are checked so that the path from the root to the chosen node shows as
				// checked.
				while(parentNode != null)
				{
					parentNode.Checked = true;   
					parentNode = parentNode.Parent;
				}

				if(!rbChangeOccured)
				{						
					// Only a leaf is recorded, and checking a root just checks it. Remove before
					// Add is needed because Hashtable.Add throws when the key exists, so together
					// they replace the root's earlier choice. Example: choosing "V2" under "X"
					// after "V1" leaves formulaTable["X"] holding the V2 node.
					if(selectedNode.Nodes.Count == 0 && selectedNode.FullPath.StartsWith(softwareName))
					{
						if(this.rbFindBy.Checked)
						{
							this.formulaTable.Remove(softwareName);
							this.formulaTable.Add(softwareName,selectedNode);

							// In Find By mode each recorded change rewrites the document formula
							// right away and shows the found count.
							this.CreateFindFormula();
						}
						else if(this.rbUpgrade.Checked)
						{
							this.upgradeTable.Remove(softwareName);
							this.upgradeTable.Add(softwareName,selectedNode);
						}
					}
				}			
			}
			catch (VisioException visioException)
            {
                throw new VisioException(string.Empty, visioException.InnerException);
            }
            catch (Exception exception)
            {
                throw new VisioException(string.Empty, exception);
			}
			finally
			{
				checkedOccured = false;
			}
		}

		/// <summary>
		/// When de-selecting node, it checks the rbUpgrade is checked or rbFindBy is checked
		/// </summary>
		/// <param name="selectedNode">node selected/checked</param>
		private void DeselectNode(TreeNode selectedNode)
		{
			try
			{
				checkedOccured = true;
				// Checked is set to false here because DeselectNode is also reached from
				// AfterSelect, while the node is still checked.
				selectedNode.Checked = false;

				//Deselect the node and the parents
				TreeNode parentNode;
				parentNode = selectedNode.Parent;			
				while(parentNode != null)
				{
					parentNode.Checked = false;
					parentNode = parentNode.Parent;
				}

				//Deselect the line if its child has been deselected
				foreach(TreeNode childNode in selectedNode.Nodes)
				{
					childNode.Checked = false;

					foreach(TreeNode subChildNode in childNode.Nodes)
					{
						subChildNode.Checked = false;
					}
				}

				if(!rbChangeOccured)
				{					
					if(this.rbFindBy.Checked)
					{
						// The entry is removed by root name, whichever node under that root was
						// deselected, so unchecking any node of a root drops that root's
						// criterion.
						this.formulaTable.Remove(selectedNode.FullPath.Split('\\')[0]);						
						this.CreateFindFormula();
					}
					else if(this.rbUpgrade.Checked)
					{
						this.upgradeTable.Remove(selectedNode.FullPath.Split('\\')[0]);						
					}
				}
			}
			catch (VisioException visioException)
            {
                throw new VisioException(string.Empty, visioException.InnerException);
            }
            catch (Exception exception)
            {
                throw new VisioException(string.Empty, exception);
			}
			finally
			{
				checkedOccured = false;
			}
		}

		/// <summary>
		/// It create the ifFormula and writes into the visio for reprocessing
		/// </summary>
		private void CreateFindFormula()
		{
			try
			{							
				StringBuilder result = new StringBuilder();	
				// The property name comes from Global.ProcessorType with spaces turned into
				// underscores and parentheses dropped; for example "A B (C)" gives
				// "Prop._VisDM_A_B_C".
				string processorTypeProp = "Prop._VisDM_" + Global.ProcessorType.Replace(' ','_');
                processorTypeProp = processorTypeProp.Replace("(", string.Empty);
                processorTypeProp = processorTypeProp.Replace(")", string.Empty);

				string formulaPart = string.Empty;
			
				//Generate the formula based upon the contents of the hashtable
                foreach (TreeNode node in formulaTable.Values)
				{
					string[] strings = node.FullPath.Split('\\');
                    string processorTypeValue = string.Empty;
                    string propName = string.Empty;
                    string propValue = string.Empty;

                    if (strings.Length == 0)
                    {
                        continue;
                    }

                    // The first path segment names the shape property ("Prop." plus the root text
                    // without spaces), the last is the value sought and is also listed in the
                    // message, and a middle segment containing "bit" gives the minimum processor
                    // value, e.g. "64 bit" becomes "64".
                    for (int loopCount = 0; loopCount < strings.Length; loopCount++)
                    {
                        if (loopCount == 0)
                        {
                            propName = "Prop." + strings[loopCount].Replace(" ", string.Empty);
                        }
                        else if (loopCount == strings.Length - 1)
                        {
                            propValue = strings[loopCount];
                            if (result.Length != 0)
                            {
                                result.Append(", ");
                            }
                            result.Append(strings[loopCount]);
                        }
                        else if (strings[loopCount].Contains("bit"))
                        {
                            processorTypeValue = strings[loopCount].Replace(" ", string.Empty);
                            processorTypeValue = processorTypeValue.Replace("bit", string.Empty);
                        }
                    }
                    // Terms nest from left to right: P1, then AND(P1,P2), then AND(AND(P1,P2),P3).
                    if (string.IsNullOrEmpty(formulaPart))
                    {
                        formulaPart = GetMachineFormula(processorTypeProp, processorTypeValue, propName, propValue);
                    }
                    else
                    {
                        formulaPart = "AND(" + formulaPart + "," + GetMachineFormula(processorTypeProp, processorTypeValue, propName, propValue) + ")";
                    }
                }
                // The whole formula is wrapped in quotes, so GetMachineFormula doubles the quotes
                // around each value; with no entries the written text is "0" instead.
                formulaPart = "\"IF(" + formulaPart + ",1,0)\"";
                if (formulaTable.Count == 0)
                {
                    formulaPart = "\"0\"";
                }
                //Write the formula in to the Visio
                VisioFunctions.UpdateDocumentProperty(this._visioDoc, DocumentPropertyType, "FindByCriteria", formulaPart);

				//Count the found machines and reports the foumd machines count
				if(formulaTable.Count != 0)
				{
					int foundMachinesCount = 0;	
									
					// The count walks every shape on every page, reads User.FindByStatus as a
					// result string and counts the shapes whose result equals "1.0000", ignoring
					// case.
					foreach(Visio.Page visioPage in this._visioDoc.Pages)
					{
						foreach(Visio.Shape shape in visioPage.Shapes)
						{
							string formulaResult = VisioFunctions.GetShapePropertyResult(shape, "User.FindByStatus");

							if(string.Compare(formulaResult, "1.0000", true, CultureInfo.InvariantCulture) == 0)
							{
								foundMachinesCount++;
							}		
						}
					}							
					
					// The resource format gets the count as argument 0 and the comma-separated
					// list of chosen values as argument 1.
					MessageBox.Show(String.Format(CultureInfo.InstalledUICulture,
                                                        Global.GetResourceString("MessageFindCount"),
                                                        foundMachinesCount.ToString(CultureInfo.InstalledUICulture), result.ToString()), 
                                                        Global.GetResourceString("MessageBoxCaption"),
                                                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk );
				}					
			}
			catch (VisioException visioException)
            {
                throw new VisioException(string.Empty, visioException.InnerException);
            }
            catch (Exception exception)
            {
                throw new VisioException(string.Empty, exception);
			}		
		}

        /// <summary>
        /// Generates a find formula for the passed params
        /// </summary>
        /// <param name="processorTypeProp">processor type property of the visio shape</param>
        /// <param name="processorTypeValue">processor type from configuration file associated with the visio document</param>
        /// <param name="propName">name of the property</param>
        /// <param name="propValue">search value for the property</param>
        /// <returns>Returns the find formula</returns>
        private static string GetMachineFormula(string processorTypeProp, string processorTypeValue, string propName, string propValue)
        {
            string machineFormula = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(processorTypeValue))
                {
                    // FIND gives an error when the value does not occur in the property text, so
                    // NOT(ISERROR(...)) is true when the property contains it. Example: "V1" and
                    // "Prop.X" give NOT(ISERROR(FIND(""V1"",Prop.X,1,TRUE))).
                    machineFormula = "NOT(ISERROR(FIND(\"\"" + propValue + "\"\"," + propName + ",1,TRUE)))";
                }
                else
                {
                    // With a processor value the term also requires the processor property to be
                    // at least that number, e.g. AND(Prop._VisDM_P>=64,NOT(ISERROR(...))).
                    machineFormula = "AND(" + processorTypeProp + ">="
                        + processorTypeValue + ",NOT(ISERROR(FIND(\"\""
                        + propValue + "\"\"," + propName + ",1,TRUE))))";
                }
            }
            catch (VisioException visioException)
            {
                throw new VisioException(string.Empty, visioException.InnerException);
            }
            catch (Exception exception)
            {
                throw new VisioException(string.Empty, exception);
            }
            return machineFormula;
        }

		/// <summary>
		/// Loads Find By treeview from the visio results
		/// </summary>
		private void LoadFindTreeView()
		{
			ArrayList duplicateList = new ArrayList();
            DataTable appNameTable = null;
			
			try
			{
				// The tree is cleared and rebuilt on every call, so it shows the shapes as they
				// are at the time of the call.
				this.treeViewFind.Nodes.Clear();
                if (Global.AppDataTable != null)
                {
                    // ToTable(true, ...) returns the distinct ApplicationType values, one row per
                    // application name.
                    appNameTable = Global.AppDataTable.DefaultView.ToTable(true, new string[] { "ApplicationType" });
                }
				foreach(Visio.Page visPage in this._visioDoc.Pages)
				{
					foreach(Visio.Shape visioShape in visPage.Shapes)
					{					
						string operatingSystem = VisioFunctions.GetShapeProperty(visioShape,"Prop.OperatingSystem");

						// Shapes with no operating system, or with the Global.NA marker, add
						// nothing under the operating system root.
						if(!string.IsNullOrEmpty(operatingSystem) && operatingSystem!=Global.NA)
						{							
							// duplicateList holds root names and values together, so a text
							// already added under any root is not added again, and each root node
							// is created once, on first use.
							if(!duplicateList.Contains(operatingSystem))
							{
								String rootNodeName = Global.GetResourceString("ServerTableOperatingSystem");
                                    								
								if(!duplicateList.Contains(rootNodeName))
								{
									duplicateList.Add(rootNodeName);
									TreeNode rootNode = treeViewFind.Nodes.Add(rootNodeName) ;									
									// Name is set so that Nodes[key] lookups, here and in
									// rbFindBy_CheckedChanged, find the node by its text.
									rootNode.Name = rootNodeName;
								}

								TreeNode osTreeNode = treeViewFind.Nodes[rootNodeName].Nodes.Add(operatingSystem);								
								osTreeNode.Name = operatingSystem;
												
								duplicateList.Add(operatingSystem);
							}
						}
                        //loads application names and the respective application versions from the application datatable
                        if (appNameTable != null)
                        {
                            foreach (DataRow dr in appNameTable.Rows)
                            {
                                string appName = dr.ItemArray[0].ToString();
                                // Each application name maps to a shape property of the same name
                                // without spaces. Its value may list several entries separated by
                                // ';', and each becomes a child: "V1;V2" adds V1 and V2 under that
                                // application.
                                string propName = "Prop." + appName.Replace(" ", string.Empty);
                                string appValue = VisioFunctions.GetShapeProperty(visioShape, propName);
                                if (!string.IsNullOrEmpty(appValue) && appValue != Global.NA)
                                {
                                    string[] values = appValue.Split(';');
                                    foreach (string value in values)
                                    {
                                        if (!duplicateList.Contains(value))
                                        {

                                            if (!duplicateList.Contains(appName))
                                            {
                                                duplicateList.Add(appName);
                                                TreeNode rootNode = treeViewFind.Nodes.Add(appName);
                                                rootNode.Name = appName;
                                            }

                                            TreeNode appTreeNode = treeViewFind.Nodes[appName].Nodes.Add(value);
                                            appTreeNode.Name = value;
                                            duplicateList.Add(value);
                                        }
                                    }
                                }
                            }
                        }
					}
				}
			}
            catch (VisioException visioException)
            {
                throw new VisioException(string.Empty, visioException.InnerException);
            }
            catch (Exception exception)
            {
                throw new VisioException(string.Empty, exception);
			}		
		}
		#endregion

		#region Data Members
		/// <summary>
		/// Section index of the Visio User section, used when FindByCriteria is written.
		/// </summary>
		private const short DocumentPropertyType = (short)Visio.VisSectionIndices.visSectionUser;
		private TreeView treeViewUpgrade;

		/// <summary>
		/// Container for the Designer variables.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// The Visio document that is searched and written to; it is set through VisioDoc before
		/// Load.
		/// </summary>
		private Visio.Document _visioDoc;
		private Document _softwareAssessmentDocument;
		private RadioButton rbFindBy;
		private RadioButton rbUpgrade;		
		/// <summary>
		/// Maps a backslash path in the upgrade tree, e.g. "A\32 bit\V2", to its leaf node; it is
		/// filled in Load and used to clear a type's checks.
		/// </summary>
		private System.Collections.Hashtable softwareList = new Hashtable();
		/// <summary>
		/// Maps a find-tree root name to its checked leaf, with at most one entry per root; it is
		/// remapped when Find By is chosen again.
		/// </summary>
		private System.Collections.Hashtable formulaTable = new Hashtable();
		/// <summary>
		/// Maps an application type name to its checked upgrade leaf; it is passed as it is to
		/// UpgradationScenarios.
		/// </summary>
		private System.Collections.Hashtable upgradeTable = new Hashtable();
		/// <summary>
		/// Write-only; the value is used only by the upgrade link.
		/// </summary>
		internal Document SoftwareAssessmentDocument
        {
			set	
			{
				this._softwareAssessmentDocument = value;	
			}
		}
		private GroupBox groupBox1;
		private Image arrowImg;
		private Image disabledArrowImg;
		private PictureBox picBoxUpgrade;
		private Label label1;
		private Label label2;
		private LinkLabel linkLabel1;		
		/// <summary>
		/// True while SelectNode or DeselectNode runs; the tree handlers ignore events while it is
		/// set.
		/// </summary>
		private bool checkedOccured;
		/// <summary>
		/// True while rbFindBy_CheckedChanged runs; the select methods then change checks but leave
		/// the tables and the formula alone.
		/// </summary>
		private bool rbChangeOccured;
		private TreeView treeViewFind;
		
		#endregion

        /// <summary>
        /// Visio Document
        /// </summary>
        public Visio.Document VisioDoc
        {
            get { return _visioDoc; }
            set { _visioDoc = value; }
        }
	}	
}
