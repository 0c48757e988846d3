namespace ValreNex.Tactical.Common.IONEnterpriseUtilities.Classification
{
    #region SourceType Enumeration

    /// <summary>
    /// Lists ION source types.
    /// </summary>
    /// <remarks>
    /// Taken from [IONEnterprise].[dbo].[SourceType] table on 10/20/2006:
    ///     Name                      ID
    /// 	ION7300_GCM_Database      20001
    /// 	ION8300_GCM_Database      20002
    /// 	ION7600_GCM_Database      20003
    /// 	ION7550_GCM_Database      20004
    /// 	ION6200_GCM_Database      20005
    /// 	ION7400_GCM_Database      20006
    /// 	ION8600_GCM_Database      20007
    /// 	Virtual Meter             20008
    /// 	MeterM_Database           20009
    /// 	NTU_Emulator              20010
    /// 	Modbus_Device_Database    20011
    /// 	Modbus_Serial_Database    20012
    /// 	4Q_QSide_Database         20013
    /// 	SMS_Database              20014
    /// 	SMS_Simulator_Database    20015
    /// 	
    /// Also, here are notes about stuff that wasn't supported as of 11/1/2006:
    /// 
    ///     First, they were never supported in ION Setup. 
    /// 
    ///     6200: This is an antiquated device, first version of PM600 firmware. The 4Q code probably would work with it, but
    ///     who would ever try connecting to one of these 15 year old devices?
    /// 
    ///     3020-30: This is an already desupported device, although we did certify the 4Q processor against it at one point.
    /// 
    ///     3200: This is an 4Q processor-based GCM for the "legacy" models, the 3200, 3210, 3710, 4200, and 4210 models 
    ///     (the old names for these were 4700, 4700S, 4700T, 4800 and 4800S).
    /// 
    ///     SMS: This is the "sysdiag" monitoring solution from 1999/2000 that pre-dated Client Explorer (in 2001).
    /// 
    ///     3710: This is an early PM710 engine (1.x firmware) based device.
    /// 
    ///     3710V: This was a rebadged PM710v device in the early days of the PM710v.
    /// 
    ///     4200 and 4210: These are the classic ION3100/ION3200 models, now ION7300 and ION7350 respectively. The difference is 
    ///     that these have 3 Mb of firmware and store 3700/3750 firmware images, whereas the later 3200/3210 devices store the 
    ///     7350/7400/7550 GCM images.
    /// 
    ///     3200 and 3210: These are the legacy versions of the ION3100/ION3200 models, now ION7300 and ION7350 respectively. 
    ///     The difference between the 3100/3200 models and the 3200/3210 models is that the 32xx models are 4Q processor-based, 
    ///     whereas the 31xx models have a PMD processor. So the 31xx GCMs took the ION3100/3200 GCMs (based on PMD processors),
    ///     and recompiled them to run on the 4Q-processor models.
    /// </remarks>
    /// <notes><![CDATA[
    ///    CONFIRMED SOURCE TYPES TO USE when filtering the information returned by GetSourceList.
    ///
    ///	   ID   Name (Well-Known Device Type Name)
    ///	   -------------------------------------------
    ///	   1    Undefined
    ///	   2    MeterM
    ///	   3    3200 (4Q)
    ///	   4    3710 (3200 REAP)
    ///	   5    4000 (700 CCM)
    ///	   6    4200 (3000 GCM)
    ///	   7    4210 (3010 GCM)
    ///	   8    6200 (DACA)
    ///	   9    6300 (DACA 4Q)
    ///	   10   3710V (3710 Virtual)
    ///	   11   4710 (4000 CCM)
    ///	   12   4210S (3020 GCM)
    ///	   13   4210T (3030 GCM)
    ///	   14   MeterM Virtual
    ///	   20   Sentinel
    ///	   21   SMS (System Monitoring Server)
    ///	   22   4210V (GCM Virtual)
    ///	   23   Sentinel NTU (Network Time Update)
    ///	   30   Super-Sentinel (3210S)
    /// ]]></notes>
    public enum IONEnterpriseSourceType
    {
        /// <summary>
        /// Members take implicit values 0 through 18 in declaration order, so they do not line up
        /// with the IDs in the notes above (for example Sentinel is 14 here but 20 there).
        /// Converting a database SourceTypeID directly to this enum would pick the wrong member.
        /// </summary>
        Undefined,
        MeterM,
        _3200,
        _3710,
        _4000,
        _4200,
        _4210,
        _6200,
        _6300,
        _3710v,
        _4710,
        _4210s,
        _4210t,
        MeterMVirtual,
        Sentinel,
        SMS,
        _4210v,
        SentinelNtu,
        Super_Sentinel,
        /// <summary>
        /// Unknown is pinned to -1 so it can never collide with the implicit 0-based values above.
        /// Adding members before it does not shift it.
        /// </summary>
        Unknown = -1,
    }

    #endregion
}
