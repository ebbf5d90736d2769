/// <summary>
/// A byte string in m_ca where a byte from 129 to 159 or from 224 to 252 starts a two-byte
/// character. Character positions count such a pair as one. _toIndex turns a character position
/// into a byte offset, and charAt and substring rely on it. indexOf tests each position with
/// startsWith. The J_String-taking constructor and op_Assign share the other object's array instead
/// of copying it.
/// </summary>
internal class J_String
{
	public sbyte[] m_ca;
	/// <summary>
	/// length is first clamped to the bytes left after offset and then raised to at least zero, so
	/// an oversized value such as 65535 copies through to the end of bytes.
	/// </summary>
	public J_String(sbyte[] bytes, int offset, int length)
	{
		int c;
		if (length < bytes.Length - offset)
		{
			c = length;
		}
		else
		{
			c = bytes.Length - offset;
		}
		length = c;
		int a, b;
		if (0 > length)
		{
			b = 0;
		}
		else
		{
			b = length;
		}
		m_ca = new sbyte[b];
		for (a = 0; a < length; a = a + 1)
		{
			m_ca[a] = bytes[offset + a];
		}
	}
	public J_String(J_String obj)
	{
		m_ca = obj.m_ca;
	}
	public J_String(sbyte[] a)
	{
		m_ca = a;
	}
	/// <summary>
	/// The array is sized by lstrlenA and filled up to the terminating zero, which is not stored.
	/// </summary>
	public unsafe J_String(sbyte* s)
	{
		m_ca = new sbyte[GraphicsNative.lstrlenA(s)];
		for (int a = 0; s[a] != 0; a = a + 1)
		{
			m_ca[a] = s[a];
		}
	}
	public J_String()
	{
		m_ca = new sbyte[0];
	}
	public unsafe void op_Assign(sbyte* s)
	{
		m_ca = new sbyte[GraphicsNative.lstrlenA(s)];
		for (int a = 0; s[a] != 0; a = a + 1)
		{
			m_ca[a] = s[a];
		}
	}
	public void op_Assign(J_String obj)
	{
		m_ca = obj.m_ca;
	}
	public unsafe void op_AdditionAssignment(sbyte* s)
	{
		addString(s);
	}
	public void op_AdditionAssignment(J_String s)
	{
		int a, b;
		// Appending always builds a new array, so other J_Strings sharing the old m_ca are
		// unaffected.
		sbyte[] c = new sbyte[m_ca.Length + s.m_ca.Length];
		for (a = 0; a < m_ca.Length; a = a + 1)
		{
			c[a] = m_ca[a];
		}
		for (b = 0; b < s.m_ca.Length; b = b + 1)
		{
			c[a] = s.m_ca[b];
			a = a + 1;
		}
		m_ca = c;
	}
	public void op_AdditionAssignment(sbyte c)
	{
		int a;
		sbyte[] b = new sbyte[m_ca.Length + 1];
		for (a = 0; a < m_ca.Length; a = a + 1)
		{
			b[a] = m_ca[a];
		}
		b[a] = c;
		m_ca = b;
	}
	public unsafe void addString(sbyte* s)
	{
		int a, b;
		sbyte[] c = new sbyte[m_ca.Length + GraphicsNative.lstrlenA(s)];
		for (a = 0; a < m_ca.Length; a = a + 1)
		{
			c[a] = m_ca[a];
		}
		for (b = 0; b < GraphicsNative.lstrlenA(s); b = b + 1)
		{
			c[a] = s[b];
			a = a + 1;
		}
		m_ca = c;
	}
	/// <summary>
	/// Returns 0 at or past the end. A two-byte character is packed with its lead byte high, so
	/// bytes 0x82,0xA0 give 0x82A0.
	/// </summary>
	public ushort charAt(int index)
	{
		int a;
		ushort b;
		if (length() <= index)
		{
			b = 0;
		}
		else
		{
			a = _toIndex(index);
			if (_isZenB(a) != 0)
			{
				b = (ushort)((uint)(ushort)m_ca[a] << 8 | (uint)(byte)m_ca[a + 1]);
			}
			else
			{
				b = (ushort)m_ca[a];
			}
		}
		return b;
	}
	public sbyte[] getBytes()
	{
		return m_ca;
	}
	public unsafe int indexOf(sbyte* str, int fromIndex)
	{
		return indexOf(new J_String(str), fromIndex);
	}
	/// <summary>
	/// Tries each character position from fromIndex up to length() minus str.length(). For example,
	/// "abcab".indexOf("ab",1) tries positions 1 to 3 and returns 3.
	/// </summary>
	public int indexOf(J_String str, int fromIndex)
	{
		int a;
		J_String c;
		int d = str.length() - 1;
		for (a = fromIndex; a < length() - d; a = a + 1)
		{
			c = new J_String(str);
			if (startsWith(c, a) != 0)
			{
				return a;
			}
		}
		return -1;
	}
	public unsafe int indexOf(sbyte* str)
	{
		return indexOf(str, 0);
	}
	public int indexOf(J_String str)
	{
		return indexOf(str, 0);
	}
	/// <summary>
	/// Scans raw bytes from the end and returns a byte offset rather than a character position, or
	/// -1 once the loop runs out.
	/// </summary>
	public int lastIndexOf(int ch)
	{
		int a;
		for (a = m_ca.Length - 1; a >= 0; a = a - 1)
		{
			if (m_ca[a] == ch)
			{
				break;
			}
		}
		return a;
	}
	/// <summary>
	/// Counts characters up to the first zero byte, skipping the second byte of each pair. "a"
	/// followed by one two-byte pair gives 2.
	/// </summary>
	public int length()
	{
		int a;
		int b = 0;
		for (a = 0; a < m_ca.Length; a = a + 1)
		{
			if (m_ca[a] == 0)
			{
				break;
			}
			if (_isZenB(a) != 0)
			{
				a = a + 1;
			}
			b = b + 1;
		}
		return b;
	}
	/// <summary>
	/// Returns 1 when every character of prefix matches from character position toffset, otherwise
	/// 0; an empty prefix always matches.
	/// </summary>
	public byte startsWith(J_String prefix, int toffset)
	{
		int n = prefix.length();
		for (int a = 0; a < n; a = a + 1)
		{
			if (charAt(toffset + a) != prefix.charAt(a))
			{
				return 0;
			}
		}
		return 1;
	}
	public byte startsWith(J_String prefix)
	{
		return startsWith(prefix, 0);
	}
	/// <summary>
	/// Both character positions are converted to byte offsets before the bytes between them are
	/// copied.
	/// </summary>
	public void substring(ref J_String a, int beginIndex, int endIndex)
	{
		beginIndex = _toIndex(beginIndex);
		endIndex = _toIndex(endIndex);
		a = new J_String(m_ca, beginIndex, endIndex - beginIndex);
	}
	public void substring(ref J_String a, int beginIndex)
	{
		beginIndex = _toIndex(beginIndex);
		a = new J_String(m_ca, beginIndex, 65535);
	}
	/// <summary>
	/// a gets a new J_String over the same array, and no bytes are removed.
	/// </summary>
	public void trim(ref J_String a)
	{
		a = new J_String(this);
	}
	/// <summary>
	/// Walks n characters from byte 0, stepping two bytes past each lead byte. With bytes
	/// [0x41,0x82,0xA0,0x42], n=2 gives offset 3.
	/// </summary>
	public int _toIndex(int n)
	{
		int a = 0;
		while (true)
		{
			int d = n;
			n = n - 1;
			if (d == 0)
			{
				break;
			}
			int f = _isZenB(a);
			a = a + 1;
			if (f != 0)
			{
				a = a + 1;
			}
		}
		return a;
	}
	public int _isZenB(int nb)
	{
		return _isZen(m_ca[nb]);
	}
	public int _isZenC(int n)
	{
		return _isZen(m_ca[_toIndex(n)]);
	}
	public int _isZen(sbyte c)
	{
		byte a = (byte)c;
		int b;
		if (a >= 129 && a <= 159 || a >= 224 && a <= 252)
		{
			b = 1;
		}
		else
		{
			b = 0;
		}
		return b;
	}
}
