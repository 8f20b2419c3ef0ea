// Stands in for the studio's iMessage sticker-extension bridge: a device here has no sticker
// extension, so no sticker is ever sent and the count stays 0.
public static class PGiMessageExtensionBridge
{
	static int stickerSent;

	public static int GetiMessageStickerSent() { return stickerSent; }

	public static void SetiMessageStickerSent(int count) { stickerSent = count; }
}
