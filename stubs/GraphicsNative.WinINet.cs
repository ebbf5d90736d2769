// Stand-in for wininet.dll over System.Net. A handle is a key of m_inet: InternetConnectA keeps
// the server, HttpOpenRequestA the verb and URL; HttpSendRequestA sends the optional data as the
// body and keeps the answer (0 when the server cannot be reached or does not answer 2xx), which
// InternetReadFile reads.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;

internal static unsafe partial class GraphicsNative
{
    class Inet
    {
        public string m_sServer, m_sVerb, m_sUrl;
        public Stream m_res;
    }

    static ConcurrentDictionary<IntPtr, Inet> m_inet = new ConcurrentDictionary<IntPtr, Inet>();
    static int m_iInet;

    static IntPtr newInet(Inet o)
    {
        IntPtr h = (IntPtr)Interlocked.Increment(ref m_iInet);
        m_inet[h] = o;
        return h;
    }

    public static IntPtr InternetOpenA(sbyte* agent, uint access, sbyte* proxy, sbyte* bypass, uint flags)
    {
        return newInet(new Inet());
    }

    public static IntPtr InternetConnectA(IntPtr h, sbyte* server, ushort port, sbyte* user, sbyte* pass, uint service, uint flags, uint ctx)
    {
        return newInet(new Inet { m_sServer = new string(server) + ":" + port });
    }

    public static IntPtr HttpOpenRequestA(IntPtr h, sbyte* verb, sbyte* obj, sbyte* ver, sbyte* referrer, sbyte** accept, uint flags, uint ctx)
    {
        return newInet(new Inet { m_sVerb = new string(verb), m_sUrl = "http://" + m_inet[h].m_sServer + new string(obj) });
    }

    /// <summary>
    /// The headers argument is ignored here, unlike WinINet, which sends them with the request.
    /// </summary>
    public static int HttpSendRequestA(IntPtr h, sbyte* headers, uint len, void* data, uint dataLen)
    {
        Inet r = m_inet[h];
        byte[] b = new byte[dataLen];
        Marshal.Copy((IntPtr)data, b, 0, (int)dataLen);
        try
        {
            HttpWebRequest q = (HttpWebRequest)WebRequest.Create(r.m_sUrl);
            q.Method = r.m_sVerb;
            using (Stream s = q.GetRequestStream())
            {
                s.Write(b, 0, b.Length);
            }

            r.m_res = q.GetResponse().GetResponseStream();
            return 1;
        }
        catch (WebException)
        {
            return 0;
        }
    }

    public static int InternetReadFile(IntPtr h, void* buf, uint len, uint* read)
    {
        byte[] b = new byte[len];
        *read = (uint)m_inet[h].m_res.Read(b, 0, (int)len);
        Marshal.Copy(b, 0, (IntPtr)buf, (int)*read);
        return 1;
    }

    public static int InternetCloseHandle(IntPtr h)
    {
        Inet o;
        if (m_inet.TryRemove(h, out o) && o.m_res != null)
        {
            o.m_res.Close();
        }

        return 1;
    }
}
