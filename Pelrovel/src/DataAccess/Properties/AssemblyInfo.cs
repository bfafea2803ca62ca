/*
 * Marks this assembly as the holder of the RalviniaModel entity classes, so that EF loads them by
 * their Edm attributes (RalviniaModel.csdl/.ssdl/.msl are embedded beside them).
 */
using System.Data.Objects.DataClasses;

[assembly: EdmSchemaAttribute()]
