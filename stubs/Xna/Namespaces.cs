// Stand-in for the parts of XNA 3.1's namespaces that MonoGame 3.8 does not have: the game's files
// import GamerServices, Net and Storage (nothing in them is used), and XNA 3.1 kept Color in
// Microsoft.Xna.Framework.Graphics, where files that import only that namespace look for it.
global using Color = Microsoft.Xna.Framework.Color;

namespace Microsoft.Xna.Framework.GamerServices { }
namespace Microsoft.Xna.Framework.Net { }
namespace Microsoft.Xna.Framework.Storage { }
