// Stand-in for namespaces that only `using` lines of the game name (no type of them is used).
namespace Android.Runtime { }
namespace Android.Webkit { }
namespace Android.Hardware { }
namespace Java.Util.Zip { }
namespace Java.Security.Spec { }
namespace Java.Security.Cert { }
namespace Java.Security.Interfaces { }
namespace OpenTK.Input { }
namespace Cocos2D { }
namespace Microsoft.Xna.Framework.GamerServices { }
namespace Microsoft.Xna.Framework.Storage { }
namespace Microsoft.Xna.Framework.Net { }
