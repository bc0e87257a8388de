/*
 * Runs the client side of encrypted exchanges with the web service. GetInteractionKeyFromServer
 * performs a two-step handshake. It first generates a fresh symmetric key and IV and RSA-encrypts
 * the combined password with the server's public key. It then sends a request and an unlock
 * request. On success it caches the interaction key, its expiry, the server's framework version
 * details and an RSA-encrypted copy of the key. CheckForUpdates, GetUpdateInformation,
 * GetUpdatePacketFromServer and PostMessages send that encrypted key with payloads encrypted under
 * the same key and IV, so a successful handshake must come first. A reply of zero or one byte is a
 * refusal.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography;
using Privolix.Framework.Properties;
namespace Privolix.Framework
{
	internal sealed class WebServiceHandler
	{
		/// <summary>
		/// Replaced on every new handshake by GenerateKeyIvPair, and together with
		/// m_EncryptionVector it encrypts every later payload of this instance.
		/// </summary>
		private byte[] m_EncryptionPassword;
		private byte[] m_EncryptionVector;
		/// <summary>
		/// Null until a handshake returns a positive expiry; the four post-handshake requests pass
		/// it unchanged as their credential.
		/// </summary>
		private byte[] m_EncryptedInteractionKey;
		private System.Version m_FrameworkVersionOnServer;
		private System.Guid m_FrameworkUpdateGuidOnServer;
		/// <summary>
		/// Shared by all instances and created on first use by Encrypt or Decrypt, loaded from the
		/// server public key resource.
		/// </summary>
		private static RSACryptoServiceProvider m_Encryptor;
		private InteractionKey m_InteractionKey;
		private WebServiceProxy m_WebServiceProxy;
		public System.Guid FrameworkUpdateGuidOnServer
		{
			get
			{
				return this.m_FrameworkUpdateGuidOnServer;
			}
		}
		public System.Version FrameworkVersionOnServer
		{
			get
			{
				return this.m_FrameworkVersionOnServer;
			}
		}
		public byte[] EncryptedInteractionKey
		{
			get
			{
				return this.m_EncryptedInteractionKey;
			}
		}
		internal WebServiceProxy WebServiceProxy
		{
			get
			{
				return this.m_WebServiceProxy;
			}
		}
		internal WebServiceHandler(WebServiceProxy serviceProxy)
		{
			this.m_WebServiceProxy = serviceProxy;
		}

		/// <summary>
		/// Returns at once while a cached key is still unexpired, so repeated calls cost nothing
		/// until the expiry passes.
		/// </summary>
		internal void GetInteractionKeyFromServer(InteractionRequestType requestType, UserProductContext userContext)
		{
			if (this.m_InteractionKey != null && !this.m_InteractionKey.KeyExpired)
			{
				return;
			}
			byte[] combinedPassword;
			// Produces the combined password and also stores the separate key and IV. Requests are
			// encrypted with key and IV, while handshake replies are decrypted with the combined
			// password.
			FrameworkConstants.GenerateKeyIvPair(out combinedPassword, out this.m_EncryptionPassword, out this.m_EncryptionVector);
			byte[] encryptedPassword = WebServiceHandler.Encrypt(combinedPassword);
			UserLicense license = LocalStoreWrapper.GetLicenseForUser(userContext.UserId, userContext.ProductId);
			RequestInteractionResult result = this.RequestInteractionFromServer(combinedPassword, encryptedPassword, userContext, license, requestType);
			// A false result means the server redirected and the handshake has already been
			// restarted against the new URL, so this call stops here.
			if (!this.ProcessRequestResultObject(result, requestType, userContext))
			{
				return;
			}
			UnlockInteractionKeyResult unlockResult = this.SendUnlockInteractionKeyRequestToServer(combinedPassword, encryptedPassword, result);
			// A non-positive minute count leaves the earlier key state untouched, so the handshake
			// ends without a usable key and without an exception.
			if (unlockResult.MinutesKeyExpires > 0)
			{
				this.m_InteractionKey = result.Key;
				// Expiry comes from the client clock; for example, at 10:00 with 30 minutes it
				// becomes 10:30.
				this.m_InteractionKey.Expires = System.DateTime.Now.AddMinutes(unlockResult.MinutesKeyExpires);
				this.m_FrameworkVersionOnServer = result.NewFrameworkVersion;
				this.m_FrameworkUpdateGuidOnServer = result.NewFrameworkVersionUpdateGuid;
				// The key GUID's 16 bytes are RSA-encrypted for use as the credential of later
				// requests.
				this.m_EncryptedInteractionKey = WebServiceHandler.Encrypt(this.m_InteractionKey.Key.ToByteArray());
			}
		}

		/// <summary>
		/// Sends the key GUID received in the first step plus the local time, encrypted with key
		/// and IV, and decrypts a longer reply with the combined password.
		/// </summary>
		private UnlockInteractionKeyResult SendUnlockInteractionKeyRequestToServer(byte[] combinedPassword, byte[] encryptedPassword, RequestInteractionResult result)
		{
			UnlockInteractionParameters parameters = new UnlockInteractionParameters();
			parameters.Key = result.Key.Key;
			parameters.ClientTime = System.DateTime.Now;
			byte[] data = FrameworkConstants.SerializeAndEncryptClassToString(parameters, this.m_EncryptionPassword, this.m_EncryptionVector);
			byte[] response = this.m_WebServiceProxy.UnlockInteractionKey(encryptedPassword, data);
			// An empty reply becomes NoDataReturned, and a single byte is cast to
			// InteractionDeclined, e.g. 3 becomes (InteractionDeclined)3. Only longer replies are
			// deserialized.
			if (response.Length == 0)
			{
				throw new RequestForServerInteractionRefusedException(InteractionDeclined.NoDataReturned);
			}
			if (response.Length == 1)
			{
				throw new RequestForServerInteractionRefusedException((InteractionDeclined)System.Convert.ToInt32(response[0]));
			}
			UnlockInteractionKeyResult unlockResult = FrameworkConstants.DeserializeClass(response, combinedPassword, typeof(UnlockInteractionKeyResult)) as UnlockInteractionKeyResult;
			return unlockResult;
		}

		/// <summary>
		/// Switches the proxy to ForwardUrl when one is given and saves the settings if the forward
		/// is permanent. When unlocking is not allowed at the new address, it restarts the whole
		/// handshake there and returns false; a chain of forwards repeats this recursively.
		/// </summary>
		private bool ProcessRequestResultObject(RequestInteractionResult result, InteractionRequestType requestType, UserProductContext userContext)
		{
			if (!string.IsNullOrEmpty(result.ForwardUrl))
			{
				// Changes the address for every later call through this proxy, even when the
				// change is not persisted.
				this.m_WebServiceProxy.Settings.ServerUrl = result.ForwardUrl;
				if (result.PermanentForward)
				{
					LocalStoreWrapper.SaveSettings(this.m_WebServiceProxy.Settings);
				}
				if (!result.CanUnlockAtForwardUrl)
				{
					this.GetInteractionKeyFromServer(requestType, userContext);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// First handshake step: sends framework version, user GUID, installation GUID, user name,
		/// license and request type, encrypted with key and IV, and decrypts the reply with the
		/// combined password.
		/// </summary>
		private RequestInteractionResult RequestInteractionFromServer(byte[] combinedPassword, byte[] encryptedPassword, UserProductContext userContext, UserLicense license, InteractionRequestType requestType)
		{
			RequestInteractionResult result;
			InteractionParameters parameters = new InteractionParameters();
			parameters.FrameworkVersion = FrameworkController.FrameworkVersion;
			parameters.UserGuid = userContext.UserId;
			parameters.FrameworkInstallationGuid = this.m_WebServiceProxy.Settings.FrameworkInstanceGuid;
			parameters.WindowsUserName = userContext.UserName;
			parameters.License = license;
			parameters.InteractionRequestType = requestType;
			byte[] data = FrameworkConstants.SerializeAndEncryptClassToString(parameters, this.m_EncryptionPassword, this.m_EncryptionVector);
			byte[] response = this.m_WebServiceProxy.GetInteractionKey(encryptedPassword, data);
			encryptedPassword = null;
			data = null;
			if (response.Length == 0)
			{
				throw new RequestForServerInteractionRefusedException(InteractionDeclined.NoDataReturned);
			}
			if (response.Length == 1)
			{
				throw new RequestForServerInteractionRefusedException((InteractionDeclined)System.Convert.ToInt32(response[0]));
			}
			result = FrameworkConstants.DeserializeClass(response, combinedPassword, typeof(RequestInteractionResult)) as RequestInteractionResult;
			return result;
		}

		/// <summary>
		/// RSA with OAEP padding under the server public key; the input must fit in one RSA block,
		/// which holds the 16-byte key GUID and the combined password sent here.
		/// </summary>
		private static byte[] Encrypt(byte[] dataToEncrypt)
		{
			bool useOaepPadding = true;
			if (WebServiceHandler.m_Encryptor == null)
			{
				WebServiceHandler.m_Encryptor = new RSACryptoServiceProvider();
				WebServiceHandler.m_Encryptor.FromXmlString(Resources.ServerPublicKey);
			}
			byte[] encryptedData = WebServiceHandler.m_Encryptor.Encrypt(dataToEncrypt, useOaepPadding);
			return encryptedData;
		}

		private static byte[] Decrypt(byte[] dataToDecrypt)
		{
			bool useOaepPadding = true;
			if (WebServiceHandler.m_Encryptor == null)
			{
				WebServiceHandler.m_Encryptor = new RSACryptoServiceProvider();
				WebServiceHandler.m_Encryptor.FromXmlString(Resources.ServerPublicKey);
			}
			return WebServiceHandler.m_Encryptor.Decrypt(dataToDecrypt, useOaepPadding);
		}

		/// <summary>
		/// Needs a completed handshake for both the encrypted key and the key/IV pair, and decrypts
		/// the reply with that same pair.
		/// </summary>
		public UpdateDefinition[] CheckForUpdates(CheckForUpdatesParameter parameter)
		{
			byte[] data = FrameworkConstants.SerializeAndEncryptClassToString(parameter, this.m_EncryptionPassword, this.m_EncryptionVector);
			byte[] response = this.m_WebServiceProxy.CheckForUpdates(this.m_EncryptedInteractionKey, data);
			data = null;
			if (response.Length == 0)
			{
				throw new RequestForServerInteractionRefusedException(InteractionDeclined.NoDataReturned);
			}
			if (response.Length == 1)
			{
				throw new RequestForServerInteractionRefusedException((InteractionDeclined)System.Convert.ToInt32(response[0]));
			}
			CheckForUpdatesResult result = FrameworkConstants.DeserializeClass(response, this.m_EncryptionPassword, this.m_EncryptionVector, typeof(CheckForUpdatesResult)) as CheckForUpdatesResult;
			return result.Updates;
		}

		/// <summary>
		/// Asks for one update's definition by GUID, with the same credential, encryption and
		/// refusal rules as CheckForUpdates.
		/// </summary>
		public UpdateDefinition GetUpdateInformation(System.Guid updateGuid)
		{
			RequestUpdateInformationParameter parameter = new RequestUpdateInformationParameter();
			parameter.UpdateGuid = updateGuid;
			byte[] data = FrameworkConstants.SerializeAndEncryptClassToString(parameter, this.m_EncryptionPassword, this.m_EncryptionVector);
			byte[] response = this.m_WebServiceProxy.GetUpdateInformation(this.m_EncryptedInteractionKey, data);
			data = null;
			if (response.Length == 0)
			{
				throw new RequestForServerInteractionRefusedException(InteractionDeclined.NoDataReturned);
			}
			if (response.Length == 1)
			{
				throw new RequestForServerInteractionRefusedException((InteractionDeclined)System.Convert.ToInt32(response[0]));
			}
			RequestUpdateInformationResult result = FrameworkConstants.DeserializeClass(response, this.m_EncryptionPassword, this.m_EncryptionVector, typeof(RequestUpdateInformationResult)) as RequestUpdateInformationResult;
			return result.UpdateDefinition;
		}

		/// <summary>
		/// Only an empty reply is refused here; any other reply, even a single byte, is returned
		/// undecrypted for the caller to interpret.
		/// </summary>
		public byte[] GetUpdatePacketFromServer(System.Guid updatePacketGuid)
		{
			RequestPacketParameter parameter = new RequestPacketParameter();
			parameter.UpdatePacketGuid = updatePacketGuid;
			byte[] data = FrameworkConstants.SerializeAndEncryptClassToString(parameter, this.m_EncryptionPassword, this.m_EncryptionVector);
			byte[] response = this.m_WebServiceProxy.GetUpdatePacket(this.m_EncryptedInteractionKey, data);
			data = null;
			if (response.Length == 0)
			{
				throw new RequestForServerInteractionRefusedException(InteractionDeclined.NoDataReturned);
			}
			return response;
		}

		/// <summary>
		/// Posts user messages; the reply is decrypted and deserialized as PostMessageResult, and
		/// the resulting object is discarded.
		/// </summary>
		public void PostMessages(UserMessage[] messages)
		{
			PostMessageParameter parameter = new PostMessageParameter();
			parameter.Messages = messages;
			byte[] data = FrameworkConstants.SerializeAndEncryptClassToString(parameter, this.m_EncryptionPassword, this.m_EncryptionVector);
			byte[] response = this.m_WebServiceProxy.PostMessage(this.m_EncryptedInteractionKey, data);
			data = null;
			if (response.Length == 0)
			{
				throw new RequestForServerInteractionRefusedException(InteractionDeclined.NoDataReturned);
			}
			if (response.Length == 1)
			{
				throw new RequestForServerInteractionRefusedException((InteractionDeclined)System.Convert.ToInt32(response[0]));
			}
			FrameworkConstants.DeserializeClass(response, this.m_EncryptionPassword, this.m_EncryptionVector, typeof(PostMessageResult));
		}
	}
}
