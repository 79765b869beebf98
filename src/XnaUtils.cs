using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

/// <summary>
/// Methods that should have been included in XNA.
/// </summary>
public class XnaUtils
{
	/// <summary>
	/// A player can buy only when the slot holds a signed-in gamer who is on Live and has the
	/// purchase privilege. Every other case gives false.
	/// </summary>
	public static bool canPlayerPurchaseContent(PlayerIndex player)
	{
		SignedInGamer sig_gamer = Gamer.SignedInGamers[player];
		if (null == sig_gamer) {
			return false;
		}
		if (!sig_gamer.IsSignedInToLive) {
			return false;
		}
		return sig_gamer.Privileges.AllowPurchaseContent;
	}
}
