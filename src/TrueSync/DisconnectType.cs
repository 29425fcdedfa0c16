/*
 * Disconnect kinds in TrueSync: None is zero, then Self is 1 and Other is 2.
 */
namespace TrueSync {
	public enum DisconnectType {
		
		None = 0,
		Self = 1,
		Other = 2,
	}
	
}
