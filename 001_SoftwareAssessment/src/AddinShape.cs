using Microsoft.Office.Interop.Visio;
using SoftwareAssessment.VisioManager;
using System.Globalization;
using SoftwareAssessment.UtilityManager;
using System.Data;

namespace SoftwareAssessment
{
    /// <summary>
    ///This class captures all the Visio events in the diagram.
    /// </summary>
    class AddinShape
    {
        #region Constructor

        /// <summary>
        /// AddinShape Class Constructor 
        /// </summary>
        private AddinShape()
        { 
        }

        #endregion

        #region Visio Application event methods

        /// <summary>
        /// The event occurs when any shape is added to the active diagram.
        /// </summary>
        /// <param name="shape">Visio object which contain that contains NetworkName property.</param>
        internal static void VisioApp_ShapeAdded(Shape shape)
        {
            try
            {

                //It ensures that only machine shapes are added to the Dictionary object
                if (!ValidNetworkShape(shape))
                {
                    return;
                }
                                                             
                // Configure Shape User.IsSAShapeConfigured formula                 
                VisioFunctions.UpdateShapeProperty(shape, (short)VisSectionIndices.visSectionUser, 
                    "IsSAShapeConfigured", string.Format(CultureInfo.CurrentCulture, 
                    "AND(TheDoc!{0},NOT(STRSAME({1},\"{2}\",TRUE)))", 
                    new object[] { Global.DocTemplateUserProp, "Prop.OperatingSystem", Global.NA} ));

                // Updates FindByStatus value to 0 (Not found).
                VisioFunctions.UpdateShapeProperty( shape, (short)VisSectionIndices.visSectionUser, "FindByStatus", "0" );

                // Fire up Formulas after data population.
                VisioFunctions.UpdateShapeProperty(shape, (short)VisSectionIndices.visSectionUser, "ConvertStringToFormula",
                    string.Format(CultureInfo.CurrentCulture, "IF({0},IF(ISERRVALUE(SETF(GetRef({1}),UPPER(TheDoc!{2}))),SETF(GetRef({1}),0),SETF(GetRef({1}),UPPER(TheDoc!{2}))),SETF(GetRef({1}),2))",
                    new object[] { "User.IsSAShapeConfigured", "User.FindByStatus", "User.FindByCriteria" }));

                // Init the data graphic value
                VisioFunctions.UpdateShapeProperty( shape, (short)VisSectionIndices.visSectionUser, Global.MeetsRecommendedRequirements, "0" );
                // All three requirement flags start at 0, so no data graphic indicator shows until
                // an analysis sets them.
                VisioFunctions.UpdateShapeProperty( shape, (short)VisSectionIndices.visSectionUser, Global.MeetsMinimumRequirements, "0" );
                VisioFunctions.UpdateShapeProperty( shape, (short)VisSectionIndices.visSectionUser, Global.MeetsBelowMinRequirements, "0" );

                // Init the data graphic description
                VisioFunctions.UpdateShapeProperty( shape, (short)VisSectionIndices.visSectionUser, Global.MeetsRecommendedRequirementsText, "\"\"" );
                VisioFunctions.UpdateShapeProperty( shape, (short)VisSectionIndices.visSectionUser, Global.MeetsMinimumRequirementsText, "\"\"" );
                VisioFunctions.UpdateShapeProperty( shape, (short)VisSectionIndices.visSectionUser, Global.MeetsBelowMinRequirementsText, "\"\"" );

                // Update Application Properties and related label/prompt
                AddApplicationProp(shape);
            
                // Update the Machine (Shape) Name formula
                shape.Cells["Prop.MachineName"].Formula = "IF(AND(LOCALFORMULAEXISTS(Prop.NetworkName),NOT(STRSAME(Prop.NetworkName,\"\")),TheDoc!" + Global.DocTemplateUserProp + "),Prop.NetworkName,\"\")";

                //Retrieves the Data graphic master.
                Master master = Application.VisioApp.Documents[Global.SoftwareAssessmentStencil].Masters["FindByUpgradeDG"];                
                
                //The Data graphic master is attached to the shape.
                shape.DataGraphic = master;
            }
            catch (VisioException ex)
            {
                VisioManager.VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ex.InnerException);
            }
            catch (System.Exception ex)
            {
                VisioManager.VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ex);
            }
        }
        #endregion

        /// <summary>
        /// This method verifies that if the given shape is a Network object.
        /// </summary>
        /// <param name="shape">Visio shape object.</param>
        /// <returns>true if the shape contains the NetworkName property.</returns>
        internal static bool ValidNetworkShape(Shape shape)
        {
            if ( VisioFunctions.ShapePropertyExist( shape, "Prop.NetworkName" ) && VisioFunctions.ShapePropertyExist( shape, "Prop.OperatingSystem") )            
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Unlike ValidNetworkShape, requires both properties to have non-empty values.
        /// </summary>
        internal static bool IsValidNetworkShape(Shape shape)
        {
            if ( !string.IsNullOrEmpty( VisioFunctions.GetShapeProperty( shape, "Prop.NetworkName") ) && !string.IsNullOrEmpty(VisioFunctions.GetShapeProperty(shape, "Prop.OperatingSystem")) )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// This method adds the application property to the shape object.
        /// </summary>
        /// <param name="vsoShape">Visio shape object.</param>
        private static void AddApplicationProp( Shape vsoShape )
        {
            try
            {
                if (Global.AppDataTable != null)
                {                    
                    DataView dataView = Global.AppDataTable.DefaultView;
                    DataTable appTable = dataView.ToTable(true, "ApplicationType");
                    foreach (DataRow typeRow in appTable.Rows)
                    {
                        string appType = typeRow.ItemArray[0].ToString();
                        // For type "Office Suite" the label row is Prop._VisDM_Office_Suite and
                        // the property is OfficeSuite.
                        string appLabel = "Prop._VisDM_" + appType.Replace(" ", "_");
                        string appProp = appType.Replace(" ", string.Empty);

                        if (VisioFunctions.ShapePropertyExist(vsoShape, appLabel))
                        {                           
                            //Sets the application type as row name for the existing application type property label
                            vsoShape.CellsU[appLabel].RowNameU = appProp ;
                        }
                        else
                        { 
                            // Skipped when the property already exists, so shapes added again do
                            // not get duplicate rows.
                            if (!VisioFunctions.ShapePropertyExist(vsoShape, "Prop." + appProp))
                            {
                                // Adds application type property                                
                                VisioFunctions.UpdateShapeProperty(vsoShape, (short)VisSectionIndices.visSectionProp, appProp, string.Empty);  
                                // Sets the application type as prompt for the application type property
                                vsoShape.CellsU["Prop." + appProp + ".Label"].FormulaU = "\"" + appType + "\"";
                            }
                        }
                    }
                }
            }
            catch (VisioException ex)
            {
                throw new VisioManager.VisioException("Add Application Prop", ex.InnerException);
            }
            catch (System.Exception ex)
            {
                throw new VisioManager.VisioException("Add Application Prop", ex);
            }
        }
    }
}
