/*
 * Holds the XML element and attribute names that the serializable classes use in their
 * XmlAttribute, XmlElement and XmlRoot attributes, so each file layout is set in one place.
 * Because the values are constants, they are compiled into those attribute arguments. Editing one
 * renames that element or attribute in every file written afterwards, and existing files that use
 * the old name no longer fill that member when read. Several constants share the same text, such
 * as "name" and "Name"; this works because each one names an attribute on a different element.
 */
using System;

namespace GlobalDefinitions
{
	internal static class XmlDefinitions
	{
		#region Definitions

		// If ScriptProcessor - multi section

		// Sections definitions
		public const string ScriptRoot				= "updater_script";

		public const string SectionLabel		    = "section";
		public const string SectionName				= "name";
		public const string SectionFileName	        = "filename";

		// Instructions lists definitions
		public const string InstructionList			= "instruction_list";

		// Instruction item definitions
		public const string InstructionCode			= "code";
		public const string InstructionOperand		= "operand";

		// Components definitions
		public const string ComponentID				= "id";
		public const string ComponentName			= "name";

		public const string ComponentGroupName		= "group";
		public const string ComponentNum			= "number";

		// Nodes definitions
		public const string NodeID					= "id";
		public const string NodeName				= "name";
		/// <summary>
		/// Used by Node.Address, which XmlSerializer writes as a decimal integer.
		/// </summary>
		public const string NodeAddress				= "address";

		// common path nodes
		public const string NodeCompList			= "component_list";

		// device.xml definitions
        public const string DeviceHeader            = "Device";
        /// <summary>
        /// Name attribute on the Device root. The root element itself comes from the literal in
        /// Device's XmlRoot attribute, which has the same text as DeviceHeader.
        /// </summary>
        public const string DeviceName              = "Name";
		/// <summary>
		/// Each Node in Device.Nodes is written as a repeated element with this name directly under
		/// the root, with no wrapping list element.
		/// </summary>
		public const string DeviceNodes				= "Node";

		/// <summary>
		/// Also repeated directly under the root, once for each compatible device definition in
		/// Device.DeviceDefList.
		/// </summary>
		public const string DeviceCompatibleDev		= "Compatible_Device";
		public const string DeviceDefDevType		= "Device_Type";
		public const string DeviceDefSerialName		= "Serial_Name";
		public const string DeviceDefCustomerName	= "Customer_Name";
		

		// product_info.xml definitions
		public const string ProductInfoProductName = @"Product_Name";
		public const string ProductInfoCompanyName = @"Company_Name";
		public const string ProductInfoIDFile = @"ID_File";
		public const string ProductInfoDevFile = @"Dev_File";
		public const string ProductInfoVersionFile = @"Version_File";
		public const string ProductInfoMainScriptFile = @"MainScript_File";
		public const string ProductInfoMainSection = @"MainSection";
		public const string ProductInfoDeviceComSettings = @"Device_Com_Settings";
		public const string ProductInfoDeviceComName = @"Name";
		public const string ProductInfoNodeAddress = @"NodeAddress";
		public const string ProductInfoTransErrorMax = @"TransErrorMax";
		public const string ProductInfoPingTimeout = @"PingTimeout";
		public const string ProductInfoNbPingRetry = @"NbPingRetry";
		public const string ProductInfoTimeoutSend = @"TimeoutSend";
		public const string ProductInfoNbSendRetry = @"NbSendRetry";
		public const string ProductInfoWaitTimeout = @"WaitTimeout";
		public const string ProductInfoBootLoaderTimeout = @"BootLoaderTimeout";
		public const string ProductInfoBootCmdTimeout = @"BootCmdTimeout";
		public const string ProductInfoProgramErrorMax = @"ProgramErrorMax";
		public const string ProductInfoComRetry = @"ComRetry";
		public const string ProductInfoDisableAck = @"DisableAck";

        //device.id definitions
        public const string DeviceIDInfoDeviceID            = "DeviceID";
        public const string DeviceIDInfoBlackListed         = "BlackListed";
        /// <summary>
        /// DeviceIDInfo.OptionStr writes this attribute as hexadecimal text; the integer Option
        /// property is not serialized.
        /// </summary>
        public const string DeviceIDInfoOption              = "Option";
        public const string DeviceIDInfoListHeader          = "Device_ID_List";
        public const string DeviceIDInfoListName            = "Name";
        public const string DeviceIDInfoListIDList          = "InfoID";
	    

        // awVersion
        public const string awVersion       = "awVersion";

        //VersionInfo definitions
        public const string VersionInfoUpdateVersion = @"UpdateVersion";
		/// <summary>
		/// Written as an attribute of the VersionInfo root, while UpdateVersion is a child element.
		/// </summary>
		public const string VersionInfoUpdateDate = @"UpdateDate";

		/// <summary>
		/// Despite the plural, this names each repeated element, one per CompVersionInfo, and not a
		/// wrapper.
		/// </summary>
		public const string VersionInfoCompVersionList = @"ComponentVersions";

		//CompVersionInfo definitions
		public const string CompVersionName = @"Name";
		public const string CompVersionVarName = @"Var";
		public const string CompVersionVarIndex = @"Index";
		public const string CompVersionVarValue = @"Value";

        #endregion
	}
}
