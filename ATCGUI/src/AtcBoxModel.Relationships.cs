// The kiosk model's associations, as EF4 needs them declared on the assembly (the designer file that
// held them is not in the tree). Names, roles and multiplicities match AtcBoxModel.csdl.
using System.Data.Metadata.Edm;
using System.Data.Objects.DataClasses;

[assembly: EdmSchemaAttribute()]
[assembly: EdmRelationshipAttribute("AtcBoxModel", "FK_IssuedTools_ChildLocations", "ChildLocation", RelationshipMultiplicity.ZeroOrOne, typeof(ATCGUI.ChildLocation), "IssuedTool", RelationshipMultiplicity.Many, typeof(ATCGUI.IssuedTool), true)]
[assembly: EdmRelationshipAttribute("AtcBoxModel", "ParentLocations_ChildLocations", "ParentLocation", RelationshipMultiplicity.Many, typeof(ATCGUI.ParentLocation), "ChildLocation", RelationshipMultiplicity.Many, typeof(ATCGUI.ChildLocation), false)]
[assembly: EdmRelationshipAttribute("AtcBoxModel", "FK_Colors_ToolRegions", "ToolRegion", RelationshipMultiplicity.One, typeof(ATCGUI.ToolRegion), "Color", RelationshipMultiplicity.Many, typeof(ATCGUI.Color), true)]
[assembly: EdmRelationshipAttribute("AtcBoxModel", "FK_PK_CombinedMaintenance_Tools", "Tool", RelationshipMultiplicity.One, typeof(ATCGUI.Tool), "CombinedMaintenance", RelationshipMultiplicity.Many, typeof(ATCGUI.CombinedMaintenance), true)]
[assembly: EdmRelationshipAttribute("AtcBoxModel", "FK_DrawerScans_Employees", "Employee", RelationshipMultiplicity.ZeroOrOne, typeof(ATCGUI.Employee), "DrawerScan", RelationshipMultiplicity.Many, typeof(ATCGUI.DrawerScan), true)]
[assembly: EdmRelationshipAttribute("AtcBoxModel", "FK_IssuedTools_Tools", "Tool", RelationshipMultiplicity.One, typeof(ATCGUI.Tool), "IssuedTool", RelationshipMultiplicity.ZeroOrOne, typeof(ATCGUI.IssuedTool), true)]
[assembly: EdmRelationshipAttribute("AtcBoxModel", "FK_ToolStatuses_Tools", "Tool", RelationshipMultiplicity.One, typeof(ATCGUI.Tool), "ToolStatus", RelationshipMultiplicity.Many, typeof(ATCGUI.ToolStatus), true)]
[assembly: EdmRelationshipAttribute("AtcBoxModel", "FK_Tools_PocketId", "Pocket", RelationshipMultiplicity.ZeroOrOne, typeof(ATCGUI.Pocket), "Tool", RelationshipMultiplicity.Many, typeof(ATCGUI.Tool), true)]
[assembly: EdmRelationshipAttribute("AtcBoxModel", "FK_ToolRegions_Pockets", "Pocket", RelationshipMultiplicity.ZeroOrOne, typeof(ATCGUI.Pocket), "ToolRegion", RelationshipMultiplicity.Many, typeof(ATCGUI.ToolRegion), true)]
[assembly: EdmRelationshipAttribute("AtcBoxModel", "FK_ToolStatuses_Employees", "Employee", RelationshipMultiplicity.ZeroOrOne, typeof(ATCGUI.Employee), "ToolStatus", RelationshipMultiplicity.Many, typeof(ATCGUI.ToolStatus), true)]
[assembly: EdmRelationshipAttribute("AtcBoxModel", "FK_ToolStatuses_StatusTypes", "StatusType", RelationshipMultiplicity.One, typeof(ATCGUI.StatusType), "ToolStatus", RelationshipMultiplicity.Many, typeof(ATCGUI.ToolStatus), true)]
[assembly: EdmRelationshipAttribute("AtcBoxModel", "FK_IssuedTools_Employees", "Employee", RelationshipMultiplicity.One, typeof(ATCGUI.Employee), "IssuedTool", RelationshipMultiplicity.Many, typeof(ATCGUI.IssuedTool), true)]
[assembly: EdmRelationshipAttribute("AtcBoxModel", "Employees_Profiles", "Employee", RelationshipMultiplicity.Many, typeof(ATCGUI.Employee), "Profile", RelationshipMultiplicity.Many, typeof(ATCGUI.Profile), false)]
[assembly: EdmRelationshipAttribute("AtcBoxModel", "FK_IssuedTools_ParentLocations", "ParentLocation", RelationshipMultiplicity.ZeroOrOne, typeof(ATCGUI.ParentLocation), "IssuedTool", RelationshipMultiplicity.Many, typeof(ATCGUI.IssuedTool), true)]
[assembly: EdmRelationshipAttribute("AtcBoxModel", "Pallets", "Pocket1", RelationshipMultiplicity.ZeroOrOne, typeof(ATCGUI.Pocket), "Pocket", RelationshipMultiplicity.Many, typeof(ATCGUI.Pocket), false)]
