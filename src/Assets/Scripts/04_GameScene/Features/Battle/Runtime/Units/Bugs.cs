// The namespace of the bug-tracking helpers, which BlackDevilsBattleUnit imports. It uses none of them,
// so nothing is declared here.
namespace Bugs
{
}
