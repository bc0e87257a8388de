/*
 * Builds the payload for an update check, one entry per installed product, each identified by GUID
 * and version. CheckForUpdatesParameter collects CheckForUpdatesProduct entries through AddProduct
 * and exposes them to XML as the Products array. WebServiceHandler.CheckForUpdates serializes and
 * encrypts that array. Each product writes its Version as the string attribute V and its Guid as
 * bytes in attribute G.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
namespace Privolix.Framework
{
	[XmlRoot("P")]
	[Obfuscation(ApplyToMembers = false, Exclude = true, StripAfterObfuscation = true, Feature = "renaming")]
	public sealed class CheckForUpdatesProduct
	{
		private System.Version m_ProductVersion;
		private System.Guid m_ProductGuid;
		[XmlIgnore]
		[Obfuscation(ApplyToMembers = false, Exclude = true, StripAfterObfuscation = true, Feature = "renaming")]
		public System.Version ProductVersion
		{
			get
			{
				return this.m_ProductVersion;
			}
			set
			{
				this.m_ProductVersion = value;
			}
		}
		[Obfuscation(ApplyToMembers = false, Exclude = true, StripAfterObfuscation = true, Feature = "renaming")]
		[XmlAttribute("V")]
		public string SerializationProductVersion
		{
			get
			{
				return this.m_ProductVersion.ToString();
			}
			set
			{
				this.m_ProductVersion = new System.Version(value);
			}
		}
		[XmlIgnore]
		[Obfuscation(ApplyToMembers = false, Exclude = true, StripAfterObfuscation = true, Feature = "renaming")]
		public System.Guid ProductGuid
		{
			get
			{
				return this.m_ProductGuid;
			}
			set
			{
				this.m_ProductGuid = value;
			}
		}
		/// <summary>
		/// Written as base64 text; on read, the Guid constructor requires the decoded array to be
		/// 16 bytes.
		/// </summary>
		[XmlAttribute("G")]
		[Obfuscation(ApplyToMembers = false, Exclude = true, StripAfterObfuscation = true, Feature = "renaming")]
		public byte[] SerializationProductGuid
		{
			get
			{
				return this.m_ProductGuid.ToByteArray();
			}
			set
			{
				this.m_ProductGuid = new System.Guid(value);
			}
		}
		public CheckForUpdatesProduct()
		{
		}

	}

	[Obfuscation(ApplyToMembers = false, Exclude = true, StripAfterObfuscation = true, Feature = "renaming")]
	[XmlRoot("CU")]
	public sealed class CheckForUpdatesParameter
	{
		/// <summary>
		/// Untyped list that receives only CheckForUpdatesProduct items, from AddProduct and from
		/// the Products setter.
		/// </summary>
		private ArrayList m_UpdatesToCheck;
		public CheckForUpdatesParameter()
		{
			this.m_UpdatesToCheck = new ArrayList();
		}

		/// <summary>
		/// Appends without looking for an existing entry, so adding the same GUID twice sends it
		/// twice.
		/// </summary>
		[Obfuscation(ApplyToMembers = false, Exclude = true, StripAfterObfuscation = true, Feature = "renaming")]
		public void AddProduct(System.Guid productGuid, System.Version productVersion)
		{
			CheckForUpdatesProduct product = new CheckForUpdatesProduct();
			product.ProductGuid = productGuid;
			product.ProductVersion = productVersion;
			this.m_UpdatesToCheck.Add(product);
		}

		/// <summary>
		/// Each get copies the list into a new array, so editing the returned array leaves the
		/// stored products unchanged. After two AddProduct calls, for example, it yields a fresh
		/// 2-element array.
		/// </summary>
		[XmlElement("PS")]
		[Obfuscation(ApplyToMembers = false, Exclude = true, StripAfterObfuscation = true, Feature = "renaming")]
		public CheckForUpdatesProduct[] Products
		{
			get
			{
				CheckForUpdatesProduct[] products = new CheckForUpdatesProduct[this.m_UpdatesToCheck.Count];
				this.m_UpdatesToCheck.CopyTo(products);
				return products;
			}
			// Empties the list first and then copies value in, so a null value throws during
			// enumeration with the list already cleared.
			set
			{
				this.m_UpdatesToCheck.Clear();
				foreach (CheckForUpdatesProduct product in value)
				{
					this.m_UpdatesToCheck.Add(product);
				}
			}
		}
	}
}
