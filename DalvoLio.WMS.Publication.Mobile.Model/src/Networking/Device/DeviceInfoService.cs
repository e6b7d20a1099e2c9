/*
 * Collects a description of the device and app, caching each platform-supplied value in the shared
 * settings store so the platform is asked only once. Platform subclasses supply the raw values
 * through the abstract Retrieve methods. Each private property first looks in AppSettings and
 * falls back to its Retrieve method, storing the answer. RetrieveDeviceInfo reads every property
 * plus the device token into a DeviceInfo. Invalidate drops most cached entries so the next read
 * asks the platform again.
 */
using System;
using System.Collections.Generic;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Settings;

namespace DalvoLio.WMS.Publication.Mobile.Model.Networking.Device
{
    /// <summary>
    /// Subclasses provide only the raw platform lookups; caching and assembly are done here.
    /// </summary>
    public abstract class DeviceInfoService
    {
        #region keys

        /// <summary>
        /// Keys under which each value is kept in the settings store; renaming one orphans the
        /// value already stored on installed devices.
        /// </summary>
        private const string TokenKey = "TokenKey";
        private const string AppFunctionalVersionKey = "AppFunctionalVersionKey";
        private const string AppTechnicalVersionKey = "AppTechnicalVersionKey";
        private const string AppNameKey = "AppNameKey";
        private const string OperatingSystemNameKey = "OperatingSystemNameKey";
        private const string OperatingSystemVersionKey = "OperatingSystemVersionKey";
        private const string DeviceModelKey = "DeviceModelKey";

        #endregion

        #region properties

        /// <summary>
        /// Each cached property follows the same pattern: a non-blank stored value wins, otherwise
        /// the Retrieve method is called and its answer is written back before being returned.
        /// </summary>
        private string AppName
        {
            get
            {
                if (AppSettings.TryGetCustomValue(AppSettings.SettingsManager, AppNameKey, out var value))
                {
                    return value;
                }
                // If the platform returns an empty or whitespace string, it is still stored, but
                // TryGetCustomValue treats it as missing, so the platform is asked again on every
                // read.
                value = RetrieveAppName();
                AppSettings.SettingsManager.AddOrUpdateValue(AppNameKey, value);
                return value;
            }
        }

        private string AppFunctionalVersion
        {
            get
            {
                if (AppSettings.TryGetCustomValue(AppSettings.SettingsManager, AppFunctionalVersionKey, out var value))
                {
                    return value;
                }
                value = RetrieveAppFunctionalVersion();
                AppSettings.SettingsManager.AddOrUpdateValue(AppFunctionalVersionKey, value);
                return value;
            }
        }

        private string AppTechnicalVersion
        {
            get
            {
                if (AppSettings.TryGetCustomValue(AppSettings.SettingsManager, AppTechnicalVersionKey, out var value))
                {
                    return value;
                }
                value = RetrieveAppTechnicalVersion();
                AppSettings.SettingsManager.AddOrUpdateValue(AppTechnicalVersionKey, value);
                return value;
            }
        }

        private string OperatingSystemVersion
        {
            get
            {
                if (AppSettings.TryGetCustomValue(AppSettings.SettingsManager, OperatingSystemVersionKey, out var value))
                {
                    return value;
                }
                value = RetrieveOperatingSystemVersion();
                AppSettings.SettingsManager.AddOrUpdateValue(OperatingSystemVersionKey, value);
                return value;
            }
        }

        private string DeviceModel
        {
            get
            {
                if (AppSettings.TryGetCustomValue(AppSettings.SettingsManager, DeviceModelKey, out var value))
                {
                    return value;
                }
                value = RetrieveDeviceModel();
                AppSettings.SettingsManager.AddOrUpdateValue(DeviceModelKey, value);
                return value;
            }
        }

        private string OperatingSystemName
        {
            get
            {
                if (AppSettings.TryGetCustomValue(AppSettings.SettingsManager, OperatingSystemNameKey, out var value))
                {
                    return value;
                }
                value = RetrieveOperatingSystemName();
                AppSettings.SettingsManager.AddOrUpdateValue(OperatingSystemNameKey, value);
                return value;
            }
        }

        #endregion

        /// <summary>
        /// Platform hooks called only on a cache miss; their results are persisted until Invalidate
        /// removes the matching key.
        /// </summary>
        protected abstract string RetrieveAppFunctionalVersion();

        protected abstract string RetrieveAppTechnicalVersion();

        protected abstract string RetrieveOperatingSystemVersion();

        protected abstract string RetrieveDeviceModel();

        protected abstract string RetrieveAppName();

        protected abstract string RetrieveOperatingSystemName();

        /// <summary>
        /// Removes the cached versions, app name, operating system version and device model. The
        /// device token and the operating system name keys are not among those removed, so they
        /// keep their stored values.
        /// </summary>
        public virtual void Invalidate()
        {
            AppSettings.SettingsManager.Remove(AppFunctionalVersionKey);
            AppSettings.SettingsManager.Remove(AppTechnicalVersionKey);
            AppSettings.SettingsManager.Remove(AppNameKey);
            AppSettings.SettingsManager.Remove(OperatingSystemVersionKey);
            AppSettings.SettingsManager.Remove(DeviceModelKey);
        }

        /// <summary>
        /// The token is read first, then each cached property, so a fresh install creates and
        /// stores the token before any platform value is looked up.
        /// </summary>
        public virtual DeviceInfo RetrieveDeviceInfo()
        {
            var deviceToken = this.RetrieveToken();
            return new DeviceInfo
            {
                Token = deviceToken,
                AppName = this.AppName,
                AppFunctionalVersion = this.AppFunctionalVersion,
                AppTechnicalVersion = this.AppTechnicalVersion,
                DeviceModel = this.DeviceModel,
                OperatingSystemVersion = this.OperatingSystemVersion,
                OperatingSystemName = this.OperatingSystemName
            };
        }

        /// <summary>
        /// Returns the stored device token, or creates one on the first call and keeps it for later
        /// calls.
        /// </summary>
        public virtual string RetrieveToken()
        {
            if (AppSettings.TryGetCustomValue(AppSettings.SettingsManager, TokenKey, out var value))
            {
                return value;
            }
            // The "D" format gives 32 hex digits in hyphenated groups (36 characters), which is
            // always non-blank and so is found on the next read.
            value = Guid.NewGuid().ToString("D");
            AppSettings.SettingsManager.AddOrUpdateValue(TokenKey, value);
            return value;
        }
    }
}
