namespace Privolix.Framework
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Xml;
    using System.Xml.Serialization;

    #region class FrameworkConstants

    /// <summary>
    /// This class contains constant specific to the framework.
    /// </summary>
    [Obfuscation(ApplyToMembers = false, Exclude = true, StripAfterObfuscation = true, Feature = "renaming")]
    public sealed class FrameworkConstants
    {
        #region class definition
        /// <summary>
        /// Message string to be displayed when registering products
        /// <remarks>
        /// Arguments are 1) ProductName 2) MSI Path 3) Product Path 4) Installed
        /// </remarks>
        /// </summary>
        private const string m_RegisteringProductMessage = "Registering product {0} with framework.\nMSI Path:{1}\nProduct Path:{2}\nInstalled: {3}";

        /// <summary>
        /// Backup folder name
        /// </summary>
        public const string BackupFolderName = "Backup";

        /// <summary>
        /// Framework guid
        /// </summary>
        private const string m_FrameworkGuid = "{F0C5B0E1-23B3-4e56-B978-76BD20DE434C}";

        /// <summary>
        /// Naem of the Framework Product
        /// </summary>
        private const string m_FrameworkProductName = "PRIVOLIX Framework";

        /// <summary>
        /// Name for the update folder
        /// </summary>
        private const string m_UpdateFolderName = "Updates";

        /// <summary>
        /// Name of the assembled files folder
        /// </summary>
        private const string m_AssembledFilesFolderame = @"Assembled";

        /// <summary>
        /// Downloader Exe Name
        /// </summary>
        private const string m_DownloaderExeName = "Privolix.Framework.Downloader.exe";

        /// <summary>
        /// Framework Updater File Name
        /// </summary>
        public const string FrameworkUpdaterFileName = "Privolix.Framework.Updater.exe";

        /// <summary>
        /// Arguments to launch some application. 
        /// </summary>
        /// <remarks>
        /// 1) MSI path.
        /// </remarks>
        public const string UpdaterArguments = "\"{0}\" {1}";

        /// <summary>
        /// Msi file extension
        /// </summary>
        public const string MsiExtensionText = @".MSI";

        /// <summary>
        /// Dll file extension
        /// </summary>
        public const string DllExtensionText = @".DLL";

        /// <summary>
        /// MSI start command arguments. REIMSTALLMODE=a forces reinstall of files which are 
        /// not present or are older than the files being installed.
        /// </summary>
        public const string MsiStartCommandArguments = @"REINSTALLMODE=a {0} /norestart";

        /// <summary>
        /// MSI start quiet argument
        /// </summary>
        public const string MsiStartCommandQuit = @"/quiet";

        /// <summary>
        /// MSI start passive argument
        /// </summary>
        public const string MsiStartCommandPassive = @"/passive";

        /// <summary>
        /// Executable for the Framework Manager
        /// </summary>
        public const string FrameworkManagerFileName = @"PRIVOLIX Framework Manager.exe";

        /// <summary>
        /// Component Installer command line argument
        /// </summary>
        public const string FrameworkManagerCommandArgument = @"COMMAND";

        /// <summary>
        /// Component Installer wait for process argument
        /// </summary>
        public const string FrameworkManagerWaitForProcessArgument = @"PID";

        /// <summary>
        /// Component Installer update command to self update
        /// </summary>
        public const string FrameworkManagerUpdateCommand = @"UPDATE";

        /// <summary>
        /// Component Installer update command product guid
        /// </summary>
        public const string FrameworkManagerUpdateGuid = @"UGUID";

        /// <summary>
        /// Component Installer Launching of Component Installer
        /// </summary>
        public const string FrameworkManagerLaunchComponentInstaller = @"ComponentInstaller";

        /// <summary>
        /// Folder used by framework manager to cache license files and other temp files
        /// </summary>
        public const string FrameworkManagerInternalTempFolderName = "Temp";

        /// <summary>
        /// Files required to instantiate the copy manager
        /// </summary>
        public const string FrameworkManagerCopyManager = @"CopyManager";

        /// <summary>
        /// Password string
        /// </summary>
        private const string m_PasswordString = @"KEY_HERE";

        /// <summary>
        /// Vector string
        /// </summary>
        private const string m_VectorString = @"IV__HERE";

        #region class definition
        /// <summary>
        /// Database File Name
        /// </summary>
        private const string m_DataBaseFileName = @"Privolix.Store.dll";
        #endregion

        /// <summary>
        /// Database backup file name
        /// </summary>
        private const string m_StoreBackupFileName = "{F0C5B0E1-23B3-4e56-B978-76BD20DE434C}.bin";

        /// <summary>
        /// Maximum length of encryption buffer
        /// </summary>
        private const int m_MaxEncryptionBuffer = 1024;

        /// <summary>
        /// Encryption key size
        /// </summary>
        internal const int EncryptionKeySize = 8;

        /// <summary>
        /// String format of Username
        /// </summary>
        private const string m_UserNameStringFormat = @"{0}\{1}";

        /// <summary>
        /// Number of iterations per day to check for LID updates
        /// </summary>
        private const int m_CheckForUpdateIteration = 1;

        #endregion class definition


        #region constructors
        /// <summary>
        /// Prevent a default instance of the <see cref="FrameworkConstants"/> class from being created.
        /// </summary>
        private FrameworkConstants()
        {
        }
        #endregion constructors

        #region class properties
        /// <summary>
        /// Gets Message string to be displayed when registering products
        /// </summary>
        public static string RegisteringProductMessage
        {
            // The message takes four format arguments in this order: product name, MSI path,
            // product path, installed flag. Passing fewer makes string.Format throw
            // FormatException.
            get
            {
                return m_RegisteringProductMessage;
            }
        }

        /// <summary>
        /// Gets Name of the folder with assembled files
        /// </summary>
        public static string AssembledFilesFolderame
        {
            get
            {
                return m_AssembledFilesFolderame;
            }
        }

        /// <summary>
        /// Gets Downloader Exe Name
        /// </summary>
        public static string DownloaderExeName
        {
            get
            {
                return m_DownloaderExeName;
            }
        }

        /// <summary>
        /// Gets Guid of the Framework
        /// </summary>
        [Obfuscation(ApplyToMembers=false, Exclude=true, StripAfterObfuscation=true, Feature="renaming")]
        public static Guid FrameworkProductGuid
        {
            // The constant is parsed on every read, so each call returns a new but equal Guid. The
            // Guid constructor accepts the braces in the constant.
            get { return new Guid(m_FrameworkGuid); }
        }

        /// <summary>
        /// Gets Name for the update folder
        /// </summary>
        public static string UpdateFolderName
        {
            get { return m_UpdateFolderName; }
        }

        /// <summary>
        /// Gets Name of the Framework Product
        /// </summary>
        public static string FrameworkProductName
        {
            get { return m_FrameworkProductName; }
        }

        /// <summary>
        /// Gets Array of key bytes
        /// </summary>
        private static byte[] Password
        {
            get
            {
                // Returns a new array on every read. DES accepts only 8-byte keys, so
                // m_PasswordString must encode to exactly EncryptionKeySize UTF-8 bytes or
                // assigning Key throws.
                return GetBytes(m_PasswordString);
            }
        }

        /// <summary>
        /// Gets Array of key Vector
        /// </summary>
        private static byte[] Vector
        {
            get
            {
                // Same rule as Password: the string must encode to exactly 8 UTF-8 bytes to be a
                // valid DES IV.
                return GetBytes(m_VectorString);
            }
        }

        /// <summary>
        /// Gets String format of Username
        /// </summary>
        public static string UserNameStringFormat
        {
            get { return m_UserNameStringFormat; }
        }

        /// <summary>
        /// Gets Database File Name
        /// </summary>
        internal static string DatabaseFileName
        {
            get
            {
                return m_DataBaseFileName;
            }
        }

        /// <summary>
        /// Gets Database backup file location
        /// </summary>
        internal static string StoreBackupLocation
        {
            get
            {
                // CommonApplicationData is shared by all users of the machine, so every account
                // resolves the same backup path, named after the framework guid.
                return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), m_StoreBackupFileName);
            }
        }
        #endregion class properties

        #region static methods solely to enable encryption and decryption

        /// <summary>
        /// Serializes and encrypts a class to a string
        /// </summary>
        /// <param name="targetClass">Class to serialize</param>
        /// <returns>Serialized string</returns>
        public static string SerializeAndEncryptClassToString(object targetClass)
        {
            string serializedClass = FrameworkConstants.SerializeClassToString(targetClass);
            // Uses the built-in Password and Vector. The result is Base64 text, which
            // DecryptString(string) reverses.
            return FrameworkConstants.EncryptString(serializedClass);
        }

        /// <summary>
        /// Serializes and encrypts a class to a string
        /// </summary>
        /// <param name="targetClass">Class to serialize</param>
        /// <param name="key">key for encryption</param>
        /// <param name="iv">IV for encryption</param>
        /// <returns>Serialized and encrypted data</returns>
        public static byte[] SerializeAndEncryptClassToString(object targetClass, byte[] key, byte[] iv)
        {
            string serializedClass = FrameworkConstants.SerializeClassToString(targetClass);
            // The XML is encoded as UTF-8 before encryption. The returned bytes are UTF-8 Base64
            // text, not raw ciphertext.
            return FrameworkConstants.EncryptString(FrameworkConstants.GetBytes(serializedClass), key, iv);
        }

        /// <summary>
        /// Serializes and encrypts a class to a string
        /// </summary>
        /// <param name="targetClass">Class to serialize</param>
        /// <param name="combinedPassword">Combined array of key and public key</param>
        /// <returns>Serialized and encrypted data</returns>
        public static byte[] SerializeAndEncryptClassToString(object targetClass, byte[] combinedPassword)
        {
            byte[] key;
            byte[] iv;
            // combinedPassword is split down the middle, so a 16-byte array from
            // GenerateKeyIvPair() gives an 8-byte key and an 8-byte IV. Lengths other than 16 and
            // 17 give halves that DES rejects.
            SplitByteArray(combinedPassword, out key, out iv);
            return FrameworkConstants.SerializeAndEncryptClassToString(targetClass, key, iv);
        }

        /// <summary>
        /// Serializes a class to a string.
        /// </summary>
        /// <param name="targetClass">Class to serialize.</param>
        /// <returns>Serialized string.</returns>
        public static string SerializeClassToString(object targetClass)
        {
            System.Xml.XmlDocument xmlDoc = SerializeClassToXmlDocument(targetClass);
            string returnString = xmlDoc.OuterXml;

            xmlDoc = null;
            return returnString;
        }

        /// <summary>
        /// Serializes a class to an XML document.
        /// </summary>
        /// <param name="targetClass">Class to serialize.</param>
        /// <returns>Serialized XML document.</returns>
        public static XmlDocument SerializeClassToXmlDocument(object targetClass)
        {
            // A null argument throws ArgumentNullException here, before GetType would fail with
            // NullReferenceException.
            if (targetClass == null)
            {
                string.Format(CultureInfo.CurrentCulture, Properties.Resources.ParameterIsNullExceptionString, "targetClass");
                throw new ArgumentNullException();
            }

            // The serializer is built from the runtime type, so a derived object is written with
            // its own members and root name.
            XmlSerializer x = new XmlSerializer(targetClass.GetType());
            StringWriter outStr = new StringWriter(CultureInfo.CurrentCulture);
            XmlTextWriter writer = new XmlTextWriter(outStr);
            x.Serialize(writer, targetClass);
            outStr.Flush();

            XmlDocument returnDoc = new XmlDocument();
            returnDoc.LoadXml(outStr.ToString());

            writer.Close();
            outStr.Close();

            writer = null;
            outStr = null;
            x = null;

            return returnDoc;
        }

        /// <summary>
        /// Deserializes an XML to a Framework business class.
        /// </summary>
        /// <param name="xmlText">This parameter contains the XML to be deserialized.</param>
        /// <param name="targetClass">This parameter contains the type of the class to deserialize to.</param>
        /// <returns>Returns a business class object built from xmlText.</returns>
        public static object DeserializeClass(string xmlText, Type targetClass)
        {
            XmlSerializer x = new XmlSerializer(targetClass);
            StringReader outStr = new StringReader(xmlText);
            XmlTextReader reader = new XmlTextReader(outStr);
            // With no resolver, DTDs and external entities named in xmlText are not fetched from
            // files or the network.
            reader.XmlResolver = null;
            // Throws InvalidOperationException when the root element does not match targetClass,
            // e.g. XML with root S read as UpdateFileInstructions, whose root is UpFInst.
            object returnObject = x.Deserialize(reader);
            reader.Close();
            outStr.Close();

            outStr = null;
            x = null;
            return returnObject;
        }

        /// <summary>
        /// Decrypts and deserializes a class from byte array
        /// </summary>
        /// <param name="encryptedClass">Encrypted class</param>
        /// <param name="combinedPassword">Combined array of key and public key</param>
        /// <param name="targetType">Type of deserialized class</param>
        /// <returns>Deserialized object</returns>
        public static object DeserializeClass(byte[] encryptedClass, byte[] combinedPassword, Type targetType)
        {
            // encryptedClass must be the UTF-8 Base64 form that EncryptString returns, and
            // combinedPassword must be the same 16-byte key and IV pair used to encrypt it.
            byte[] result = DecryptString(encryptedClass, combinedPassword);
            string serializedString = GetString(result);

            return DeserializeClass(serializedString, targetType);
        }

        /// <summary>
        /// Decrypts and deserializes a class from byte array
        /// </summary>
        /// <param name="encryptedClass">Encrypted class</param>
        /// <param name="password">password to be used for decryption</param>
        /// <param name="vector">IV to be used for decryption</param>
        /// <param name="targetType">Type of deserialized class</param>
        /// <returns>Deserialized object</returns>
        public static object DeserializeClass(byte[] encryptedClass, byte[] password, byte[] vector, Type targetType)
        {
            byte[] result = DecryptString(encryptedClass, password, vector);
            string serializedString = GetString(result);

            return DeserializeClass(serializedString, targetType);
        }

        /// <summary>
        /// Decrypts a string encrypted with Default keys
        /// </summary>
        /// <param name="encrypted">String to be decrypted</param>
        /// <returns>Decrypted string</returns>
        internal static byte[] DecryptString(byte[] encrypted)
        {
            // Only decrypts data produced by the one-argument EncryptString overloads, which use
            // this same built-in key and IV.
            return DecryptString(encrypted, Password, Vector);
        }

        /// <summary>
        /// Decrypts a string encrypted with keys combined in Combined array
        /// </summary>
        /// <param name="encrypted">String to be decrypted</param>
        /// <param name="combinedPassword">Array that contains combination of key and publickey with whioch string is encrypted</param>
        /// <returns>Decrypted string</returns>
        public static byte[] DecryptString(byte[] encrypted, byte[] combinedPassword)
        {
            byte[] key;
            byte[] iv;
            SplitByteArray(combinedPassword, out key, out iv);
            return FrameworkConstants.DecryptString(encrypted, key, iv);
        }

        /// <summary>
        /// Decrypts a string
        /// </summary>
        /// <param name="encrypted">Encrypted string</param>
        /// <param name="password">Password to be used for decryption</param>
        /// <param name="vector">IV to be used for decryption</param>
        /// <returns>Decrypted string</returns>
        public static byte[] DecryptString(byte[] encrypted, byte[] password, byte[] vector)
        {
            // The input bytes hold Base64 text, so they are decoded to raw ciphertext first. Raw
            // ciphertext passed here fails with FormatException.
            encrypted = System.Convert.FromBase64String(FrameworkConstants.GetString(encrypted));
            MemoryStream encryptedStream = new MemoryStream(encrypted);
            MemoryStream decrypted = new MemoryStream();

            // Plaintext is pulled in chunks of at most 1024 bytes. A 40-byte ciphertext gets a
            // 40-byte buffer, which is enough because padding makes the plaintext shorter than the
            // ciphertext.
            int bufferSize = Math.Min(m_MaxEncryptionBuffer, encrypted.Length);
            byte[] readBuffer = new byte[bufferSize];
            // Starts above zero so the loop runs at least once. The loop stops when Read returns 0
            // at the end of the data.
            int readLen = 1;

            DES objDes = DES.Create();
            objDes.Mode = CipherMode.CBC;
            // Mode and padding must match EncryptString. A wrong key or IV, or truncated data,
            // usually fails padding removal with CryptographicException.
            objDes.Padding = PaddingMode.PKCS7;
            objDes.Key = password;
            objDes.IV = vector;

            CryptoStream decStream = new CryptoStream(encryptedStream, objDes.CreateDecryptor(), CryptoStreamMode.Read);
            while (readLen > 0)
            {
                readLen = decStream.Read(readBuffer, 0, bufferSize);
                // On the last pass readLen is 0, so nothing is written.
                decrypted.Write(readBuffer, 0, readLen);
            }

            objDes.Clear();
            decStream.Close();

            // Closing decStream above also closed encryptedStream. The decrypted stream stays open
            // and holds the full plaintext.
            byte[] returnByte = decrypted.ToArray();
            decrypted.Close();
            encryptedStream.Close();
            return returnByte;
        }

        /// <summary>
        /// Decrypts a string
        /// </summary>
        /// <param name="encrypted">String to be decrypted</param>
        /// <returns>Decrypted string</returns>
        public static string DecryptString(string encrypted)
        {
            byte[] data = GetBytes(encrypted);
            return GetString(DecryptString(data));
        }

        /// <summary>
        /// Encrypts a string with Default key
        /// </summary>
        /// <param name="toEncrypt">String to be encrypted</param>
        /// <returns>Encrypted string</returns>
        internal static byte[] EncryptString(byte[] toEncrypt)
        {
            // The default key and IV come from m_PasswordString and m_VectorString and are shared
            // by every caller of the one-argument overloads.
            return EncryptString(toEncrypt, Password, Vector);
        }

        /// <summary>
        /// Encrypts a string
        /// </summary>
        /// <param name="toEncrypt">String to be encrypted</param>
        /// <param name="password">Password to be used for encryption</param>
        /// <param name="vector">IV to be used for encryption</param>
        /// <returns>Encrypted string</returns>
        public static byte[] EncryptString(byte[] toEncrypt, byte[] password, byte[] vector)
        {
            MemoryStream toEncryptMemStream = new MemoryStream(toEncrypt);
            MemoryStream encryptedMemStream = new MemoryStream();

            // For an empty input the buffer is 0 bytes and the loop never runs. PKCS7 still adds a
            // full 8-byte padding block, so the result is 12 Base64 characters.
            int bufferSize = Math.Min(m_MaxEncryptionBuffer, toEncrypt.Length);
            byte[] readBuffer = new byte[bufferSize];
            long position = 0;
            long toEncryptLen = toEncryptMemStream.Length;
            int readLen;

            DES objDes = DES.Create();
            objDes.Mode = CipherMode.CBC;
            objDes.Padding = PaddingMode.PKCS7;
            objDes.Key = password;
            objDes.IV = vector;

            CryptoStream encStream = new CryptoStream(encryptedMemStream, objDes.CreateEncryptor(), CryptoStreamMode.Write);
            while (position < toEncryptLen)
            {
                readLen = toEncryptMemStream.Read(readBuffer, 0, bufferSize);
                encStream.Write(readBuffer, 0, readLen);
                // Advances by the bytes actually read, so the loop ends once all toEncryptLen
                // bytes have been passed on, even if a read returns fewer than bufferSize.
                position = position + readLen;
            }

            objDes.Clear();
            // Closing encStream writes the final padded block, so ToArray must come after this or
            // the last block is lost. MemoryStream.ToArray still works after encStream has closed
            // the stream.
            encStream.Close();

            byte[] returnByte = encryptedMemStream.ToArray();
            encryptedMemStream.Close();
            toEncryptMemStream.Close();

            // Example: 20 input bytes pad to 24 bytes of ciphertext, which are returned as the
            // UTF-8 bytes of 32 Base64 characters.
            return GetBytes(System.Convert.ToBase64String(returnByte));
        }

        /// <summary>
        /// Encrypts a string
        /// </summary>
        /// <param name="toEncrypt">String to be encrypted</param>
        /// <returns>Encrypted string</returns>
        public static string EncryptString(string toEncrypt)
        {
            byte[] toEncryptBytes = GetBytes(toEncrypt);

            return GetString(EncryptString(toEncryptBytes));
        }

        /// <summary>
        /// Generates an array of 16 bytes to be used as key and IV
        /// </summary>
        /// <returns>Array of 16 bytes. The Key takes the first 8 bytes and the IV uses the second 8 bytes</returns>
        internal static byte[] GenerateKeyIvPair()
        {
            // 16 bytes is twice EncryptionKeySize. Bytes 0 to 7 are the key and 8 to 15 the IV,
            // the layout SplitByteArray expects.
            byte[] returnArray = new byte[16];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(returnArray);
            }

            return returnArray;
        }

        /// <summary>
        /// Generates a key and IV pair for symmetric encryption
        /// </summary>
        /// <param name="key">Key array</param>
        /// <param name="iv">IV array</param>
        internal static void GenerateKeyIvPair(out byte[] key, out byte[] iv)
        {
            key = new byte[EncryptionKeySize];
            iv = new byte[EncryptionKeySize];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(key);
                // Key and IV are drawn separately, so they are independent random values of 8
                // bytes each.
                random.GetBytes(iv);
            }
        }

        /// <summary>
        /// Generates a key and IV pair for symmetric encryption
        /// </summary>
        /// <param name="combined">Array of combined key and IV</param>
        /// <param name="key">Key array</param>
        /// <param name="iv">IV array</param>
        internal static void GenerateKeyIvPair(out byte[] combined, out byte[] key, out byte[] iv)
        {
            key = new byte[EncryptionKeySize];
            iv = new byte[EncryptionKeySize];

            // key and iv receive copies of the two halves, so changing them later leaves combined
            // unchanged.
            combined = GenerateKeyIvPair();

            Array.Copy(combined, 0, key, 0, EncryptionKeySize);
            Array.Copy(combined, EncryptionKeySize, iv, 0, EncryptionKeySize);
        }

        /// <summary>
        /// Splits a byte array in half and returns two arrays
        /// </summary>
        /// <param name="source">Byte array to split</param>
        /// <param name="left">Left/first part of byte array</param>
        /// <param name="right">Right/second part of byte array</param>
        public static void SplitByteArray(byte[] source, out byte[] left, out byte[] right)
        {
            // Integer division means an odd-length source drops its last byte, e.g. 17 bytes give
            // two 8-byte halves. A null source throws NullReferenceException.
            int halfSize = source.Length / 2;
            left = new byte[halfSize];
            right = new byte[halfSize];
            Array.Copy(source, 0, left, 0, halfSize);
            Array.Copy(source, halfSize, right, 0, halfSize);
        }

        /// <summary>
        /// Represents an UTF-8 shorthand for the byte array call.
        /// </summary>
        /// <param name="textIn">String to convert to byte array.</param>
        /// <returns>Returns the byte array.</returns>
        public static byte[] GetBytes(string textIn)
        {
            return (new System.Text.UTF8Encoding().GetBytes(textIn));
        }

        /// <summary>
        /// Represents an UTF-8 encoder to convert from bytes to string
        /// </summary>
        /// <param name="bytesIn">Byte array to be parsed</param>
        /// <returns>Encoded string</returns>
        public static string GetString(byte[] bytesIn)
        {
            // The default UTF8Encoding does not throw on invalid byte sequences; it replaces them
            // with U+FFFD.
            return new System.Text.UTF8Encoding().GetString(bytesIn);
        }

        /// <summary>
        /// Represents an conversion method to convert Guid to a string.
        /// </summary>
        /// <param name="guid">Guid to convert to string.</param>
        /// <returns>Returns the string equivalent of the GUID.</returns>
        [Obfuscation(ApplyToMembers = false, Exclude = true, StripAfterObfuscation = true, Feature = "renaming")]
        public static string ConvertGuidToString(Guid guid)
        {
            // Uses the default "D" format, uppercased: 36 characters with hyphens and no braces,
            // e.g. F0C5B0E1-23B3-4E56-B978-76BD20DE434C.
            return guid.ToString().ToUpper(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Represents an conversion method to convert strings to Guids.
        /// </summary>
        /// <param name="guidInBytes">Guid represented as a string.</param>
        /// <returns>Returns the Guid equivalent of the string.</returns>
        internal static Guid ConvertStringToGuid(string guidInBytes)
        {
            // Accepts the formats the Guid constructor does. Null throws ArgumentNullException and
            // malformed text throws FormatException.
            return new Guid(guidInBytes);
        }

        /// <summary>
        /// Gets the number of time the we check for updates to LIDs
        /// </summary>
        public int CheckForUpdateIteration
        {
            get { return m_CheckForUpdateIteration; }
        }
        #endregion static methods solely to enable encryption and decryption

        #region Hash methods
        /// <summary>
        /// Computes hash of byte array
        /// </summary>
        /// <param name="bytesIn">bytes</param>
        /// <returns>Returns hash</returns>
        public static byte[] ComputeHash(byte[] bytesIn)
        {
            SHA1 shaObj = new SHA1Managed();
            // SHA-1 always yields 20 bytes, whatever the input length.
            byte[] resultArray = shaObj.ComputeHash(bytesIn);
            shaObj.Clear();
            return (resultArray);
        }

        /// <summary>
        /// Computes and verifies hash code of array
        /// </summary>
        /// <param name="hash">Hash to verify</param>
        /// <param name="data">Data to verify</param>
        /// <returns>Returns true if the data hashes correct</returns>
        public static bool VerifyHash(byte[] hash, byte[] data)
        {
            SHA1 objSha1 = new SHA1Managed();
            byte[] computedHash = objSha1.ComputeHash(data);

            objSha1.Clear();
            // A hash of any length other than 20 bytes returns false without its content being
            // compared.
            return CompareByteArrays(hash, computedHash);
        }

        /// <summary>
        /// Comapre two byte arrays
        /// </summary>
        /// <param name="array1">Array 1</param>
        /// <param name="array2">Array 2</param>
        /// <returns>TRUE if succes</returns>
        internal static bool CompareByteArrays(byte[] array1, byte[] array2)
        {
            // The length is checked first so indexing array2 inside the loop stays in range. Null
            // arrays throw NullReferenceException.
            if (array1.Length != array2.Length)
            {
                return false;
            }

            for (int iter = 0; iter < array1.Length; iter++)
            {
                if (array1[iter] != array2[iter])
                {
                    return false;
                }
            }

            // Two empty arrays compare equal.
            return true;
        }
        #endregion Hash methods
    }

    #endregion class FrameworkConstants
}
