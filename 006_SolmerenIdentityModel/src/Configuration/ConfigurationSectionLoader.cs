namespace Solmeren.IdentityModel.Configuration
{
    using System;
    using System.Configuration;
    using System.Threading;
    using System.Web;

    /// <summary>
    /// Configuration section loader.
    /// </summary>
    /// <typeparam name="T">Configuration section type (must inherit from <see cref="ConfigurationSection"/>).</typeparam>
    public class ConfigurationSectionLoader<T> where T : ConfigurationSection, new()
    {
        #region Private Fields
        /// <summary>
        /// These fields are static per closed generic type. Every loader for the same T shares one
        /// cached section, one cached failure and one name. _recursionGuard steps 0 (not loaded), 1
        /// (loading), 2 (loaded).
        /// </summary>
        private static int _recursionGuard = 0;
        private static object _configurationLock = new object();
        private static T _section = null;
        private static Exception _configurationException;
        private static string _name;
        #endregion

        #region Constructor
        /// <summary>
        /// Initialize an instance of <see cref="ConfigurationSectionLoader{T}"/>.
        /// </summary>
        /// <param name="sectionName">The name of configuration section (<see cref="ConfigurationSection"/>).</param>
        public ConfigurationSectionLoader(string sectionName)
        {
            if (String.IsNullOrEmpty(sectionName))
            {
                throw new ArgumentNullException("sectionName");
            }

            _name = sectionName;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Gets the configuration section.
        /// </summary>
        /// <returns>The configuration setting instance (<see cref="ConfigurationSection"/>).</returns>
        public T GetSection()
        {
            return this.GetSection(false);
        }

        /// <summary>
        /// Gets the configuration section.
        /// </summary>
        /// <param name="permitNull">If true, the missing configuration section will be permitted, else, missing configuration section will throw exception.</param>
        /// <returns>The configuration setting instance (<see cref="ConfigurationSection"/>).</returns>
        public T GetSection(bool permitNull)
        {
            if (_section == null)
            {
                lock (_configurationLock)
                {
                    if (_section == null)
                    {
                        T section = null;

                        if (_configurationException == null)
                        {
                            // The lock is reentrant. If the same thread asks for the section again
                            // while loading, the guard is still 1, so it throws instead of
                            // recursing.
                            if (Interlocked.CompareExchange(ref _recursionGuard, 1, 0) > 0)
                            {
                                throw new ConfigurationErrorsException(ConfigSR.ConfigurationSectionGroupNotInitialized);
                            }

                            try
                            {
                                // The request-scoped web configuration is read only when the
                                // domain has ".appDomain" data and a current HTTP context.
                                // Otherwise the application config is used.
                                if ((AppDomain.CurrentDomain.GetData(".appDomain") != null) && (HttpContext.Current != null))
                                {
                                    section = (T)HttpContext.Current.GetSection(_name);
                                }

                                if (section == null)
                                {
                                    section = (T)ConfigurationManager.GetSection(_name);
                                }

                                if (section == null)
                                {
                                    if (!permitNull)
                                    {
                                        throw new ConfigurationErrorsException(ConfigSR.ConfigurationSectionErrorFormat(_name));
                                    }
                                    else
                                    {
                                        // This default instance is cached, so later calls, even
                                        // with permitNull false, return it rather than throwing.
                                        section = new T();
                                    }
                                }

                                _section = section;

                                // Moves the guard from 1 to 2 only after _section is set, so
                                // IsLoaded turns true only once a section is cached.
                                if (Interlocked.CompareExchange(ref _recursionGuard, 2, 1) != 1)
                                {
                                    throw new ConfigurationErrorsException(ConfigSR.ConfigurationThreadingError);
                                }
                            }
                            catch (Exception e)
                            {
                                // The first failure is kept for good. Every later call rethrows it
                                // wrapped, with no retry, until the domain restarts.
                                _configurationException = e;

                                throw new ConfigurationErrorsException(ConfigSR.ConfigurationSectionGroupError, e);
                            }
                        }
                        else
                        {
                            throw new ConfigurationErrorsException(ConfigSR.ConfigurationSectionGroupError, _configurationException);
                        }
                    }
                }
            }

            return _section;
        }

        /// <summary>
        /// Determines whether configuration section has been loaded.
        /// </summary>
        /// <returns>True if either configuration section has been loaded or set through <see cref="GetSection()"/> method.</returns>
        public bool IsLoaded()
        {
            // Exchanging 2 for 2 is an atomic read that never changes the value.
            return Interlocked.CompareExchange(ref _recursionGuard, 2, 2) == 2;
        }
        #endregion
    }
}
