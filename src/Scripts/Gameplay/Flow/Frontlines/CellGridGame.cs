// Imported by the chapter game-flow descriptions; the types they use are global.
namespace CellGridGame
{
}
