// Imported by BuildingUnit; UILabel itself is global.
namespace UILabels
{
}
