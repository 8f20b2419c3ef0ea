/// <summary>
/// The IAP cipher keyed by IAPSetting.RKey. The key and the algorithm are not in this repository,
/// so it does no cryptography: nothing decrypts (TryDecrypt* answer false with an empty result) and
/// nothing is encrypted (an empty body), which sends the IAP code down its own failure paths.
/// </summary>
public class ISec
{
	private readonly string m_key;

	public ISec(string _key)
	{
		m_key = _key ?? string.Empty;
	}

	public bool TryDecryptS(string _cipherText, out string _plainText)
	{
		_plainText = string.Empty;
		return false;
	}

	public bool TryDecrypt(byte[] _cipherBytes, out string _plainText)
	{
		_plainText = string.Empty;
		return false;
	}

	public byte[] Encrypt(string _plainText)
	{
		return new byte[0];
	}
}
