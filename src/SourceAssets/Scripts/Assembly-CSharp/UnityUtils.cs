// Imported by JapanMap and JapanMapHUD; OriginType itself is global.
namespace UnityUtils
{
}
