/*
 * Stores session objects in cookies named by a fixed prefix plus a session key. Save serializes
 * the session with a BinaryFormatter, protects the bytes with MachineKey.Encode using
 * MachineKeyProtection.All, and writes the resulting ASCII hex text. Load reverses these steps.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Web;
using System.Web.Security;

using Microsoft.IdentityModel.Web;

using Solmeren.IdentityModel.Web.Session;


namespace Solmeren.IdentityModel.Web
{
	internal class SessionCookieManager : CookieManager
	{
		private const string CookieName = "ABCSTSSes";
		private readonly BinaryFormatter foramtter = new BinaryFormatter
		{
			Binder = new SessionSerializationBinder(),
			AssemblyFormat = FormatterAssemblyStyle.Simple,
			TypeFormat = FormatterTypeStyle.TypesWhenNeeded
		};

		public void Delete(string sessionKey)
		{
			if (string.IsNullOrEmpty(sessionKey)) throw new ArgumentNullException("sessionKey");
			base.Delete(CookieName + sessionKey);
		}

		public ISession Load(string sessionKey)
		{
			if (string.IsNullOrEmpty(sessionKey)) throw new ArgumentNullException("sessionKey");

			byte[] buffer = Read(CookieName + sessionKey);
			if (buffer == null)
				return null;

			byte[] data;
			try
			{
				// Altered or malformed cookie data makes Decode throw or return null, and Load
				// then reports no session instead of failing the request.
				data = MachineKey.Decode(Encoding.ASCII.GetString(buffer), MachineKeyProtection.All);
			}
			catch (HttpException)
			{
				return null;
			}
			catch (ArgumentException)
			{
				return null;
			}
			if (data == null)
				return null;

			using (var memStream = new MemoryStream(data))
			{
				try
				{
					var session = (ISession)foramtter.Deserialize(memStream);
					return session;
				}
				catch (FileLoadException)
				{
					return null;
				}
			}
		}

        public void Save(string sessionKey, ISession session)
		{
			if (string.IsNullOrEmpty(sessionKey)) throw new ArgumentNullException("sessionKey");
			if (session == null) throw new ArgumentNullException("session");

            byte[] binary;
			using (var memStream = new MemoryStream())
			{
				foramtter.Serialize(memStream, session);
			    binary = memStream.ToArray();
			}

		    // DateTime.MinValue is the same expiry that the base two-argument Save passes.
		    Write(CookieName + sessionKey, Encoding.ASCII.GetBytes(MachineKey.Encode(binary, MachineKeyProtection.All)), DateTime.MinValue);
		}
	}
}
