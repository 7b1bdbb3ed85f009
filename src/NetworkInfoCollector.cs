namespace Ralnotro.MobileDissector.Tracker
{
    using Windows.Networking.Connectivity;
    /// <summary>
    /// Reads the connection type and carrier once per instance and caches them; later changes in
    /// connectivity are not seen.
    /// </summary>
    class NetworkInfoCollector
    {
        #region Fields

        /// <summary>
        /// Whether the network information has been collected.
        /// </summary>
        private bool _isNetworkInformationFilled;

        /// <summary>
        /// The internet connection type.
        /// </summary>
        private InternetConnectionType _internetConnectionType;

        /// <summary>
        /// The carrier.
        /// </summary>
        private string _carrier;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkInfoCollector"/> class.
        /// </summary>
        public NetworkInfoCollector()
        {
            _isNetworkInformationFilled = false;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Returns the carrier.
        /// </summary>
        /// <returns>The carrier.</returns>
        public string GetCarrier()
        {
            FillNetworkInformation();
            return _carrier;
        }

        /// <summary>
        /// Returns the internet connection type
        /// </summary>
        /// <returns>The string value for internet connection type.</returns>
        public string GetInternetConnectionType()
        {
            FillNetworkInformation();
            return InternetConnectionTypeHelper.ConvertInternetTypeToString(_internetConnectionType);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Fills the network information to the internal member.
        /// </summary>
        private void FillNetworkInformation()
        {
            if (_isNetworkInformationFilled)
            {
                return;
            }

            // Returns null when there is no internet connection, which maps to NotAvailable with
            // carrier "-".
            ConnectionProfile internetConnectionProfile = NetworkInformation.GetInternetConnectionProfile();
            InternetConnectionType connectionType = InternetConnectionType.Unknown;
            string carrierName = DefaultValues.DefaultTextValue;
            if (internetConnectionProfile == null)
            {
                connectionType = InternetConnectionType.NotAvailable;
            }
            else
            {
                NetworkAdapter internetConnectionProfileNetworkAdapter = internetConnectionProfile.NetworkAdapter;
                if (internetConnectionProfileNetworkAdapter == null)
                {
                    connectionType = InternetConnectionType.NotAvailable;
                }
                else
                {
                    // IANA ifType values: 6 and 71 count as Wifi, 243 and 244 as cell networks;
                    // any other type gives Unknown.
                    uint ianaInterfaceType = internetConnectionProfileNetworkAdapter.IanaInterfaceType;
                    if (ianaInterfaceType == 6)
                    {
                        // Ethernet, meaning that when Windows Phone is connected to PC. 
                        connectionType = InternetConnectionType.Wifi;
                        carrierName = DefaultValues.DefaultTextValue;
                    }
                    else if (ianaInterfaceType == 71)
                    {
                        // Wireless Ethernet
                        connectionType = InternetConnectionType.Wifi;
                        carrierName = DefaultValues.DefaultTextValue;
                    }
                    else if (ianaInterfaceType == 243)
                    {
                        // WWAN GSM
                        connectionType = InternetConnectionType.CellNetwork;
                        // For cellular links the profile name is taken as the carrier name.
                        carrierName = internetConnectionProfile.ProfileName;
                    }
                    else if (ianaInterfaceType == 244)
                    {
                        // WWAN
                        connectionType = InternetConnectionType.CellNetwork;
                        carrierName = internetConnectionProfile.ProfileName;
                    }
                    else
                    {
                        connectionType = InternetConnectionType.Unknown;
                        carrierName = DefaultValues.DefaultTextValue;
                    }
                }
            }

            _internetConnectionType = connectionType;
            _carrier = carrierName;

            // Set last so a failed read above leaves the cache unfilled and the next call retries.
            _isNetworkInformationFilled = true;
        }

        #endregion
    }
}
