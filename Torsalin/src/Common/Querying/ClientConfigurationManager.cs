/*
 * Wraps another configuration manager and forwards each lookup to it: object definitions, their
 * views, configurations and the list of definition names. With no inner manager, every call
 * returns null instead of throwing. Thread aborts and GenUIConfigurationException pass through
 * unchanged. Any other failure is rethrown as GenUIConfigurationException, with a message naming
 * the requested item and the original exception attached. Callers therefore only need to handle
 * one exception type for lookup errors.
 */
using System;
using System.Collections.Generic;
using Torsalin.MetaData.Interfaces;
using Torsalin.MetaData.Configuration;
using Torsalin.MetaData.Configuration.DOD;
using Torsalin.MetaData.Configuration.UI;

namespace Torsalin.Common.Querying
{
    public class ClientConfigurationManager : IGenUIConfigurationManager
    {
        /// <summary>
        /// Set once in the constructor and may be null. Every method checks it first and returns
        /// null.
        /// </summary>
        private IGenUIConfigurationManager configurationManager;

        public ClientConfigurationManager(IGenUIConfigurationManager configurationManager)
        {
            this.configurationManager = configurationManager;
        }

        public ObjectDefinition GetDOD(string name)
        {
            if (this.configurationManager == null)
            {
                return null;
            }

            ObjectDefinition result = null;
            try
            {
	            result = this.configurationManager.GetDOD(name);
			}
			catch (System.Threading.ThreadAbortException)
			{
				// Rethrowing the abort here keeps it out of the general handler below, which would
				// otherwise wrap it.
				throw;
			}
            catch (GenUIConfigurationException)
            {
                // This is already the contract's exception type, so it goes out as is rather than
                // being wrapped a second time.
                throw;
            }
            catch (Exception exception)
            {
                // The message names the DOD that failed to load, and the inner exception keeps the
                // original cause.
                throw new GenUIConfigurationException(string.Format("Ошибка при получении DOD '{0}'", name), exception);
            }				
			
            return result;
        }

        public ViewDefinition GetDODView(string name)
        {
            if (this.configurationManager == null)
            {
                return null;
            }

            ViewDefinition result = null;
            try
            {
                result = this.configurationManager.GetDODView(name);
			}
			catch (System.Threading.ThreadAbortException)
			{
				throw;
			}
            catch (GenUIConfigurationException)
            {
                throw;
            }
            catch (Exception exception)
            {
                throw new GenUIConfigurationException(string.Format("Ошибка при получении представления для DOD '{0}'", name), exception);
            }						

			return result;
        }

        public IConfiguration GetConfiguration(ConfigurationConsumerType consumer, string dodName, string configurationName)
        {
            if (this.configurationManager == null)
            {
                return null;
            }

            IConfiguration result = null;
            try
            {
                result = this.configurationManager.GetConfiguration(consumer, dodName, configurationName);
            }
			catch (System.Threading.ThreadAbortException)
			{
				throw;
			}
            catch (GenUIConfigurationException)
            {
                throw;
            }
            catch (Exception exception)
            {
                // Only configurationName appears in the message. The consumer and dodName values
                // are not included.
                throw new GenUIConfigurationException(string.Format("Ошибка при получении конфигурации '{0}'", configurationName), exception);
            }
            
            return result;
        }

        public List<String> GetDODs()
        {
            if (this.configurationManager == null)
            {
                // Null here means there is no inner manager, not an empty list, so callers must
                // check for null before iterating.
                return null;
            }

            List<String> result = null;
            try
            {
                result = this.configurationManager.GetDODs();
			}
			catch (System.Threading.ThreadAbortException)
			{
				throw;
			}
            catch (GenUIConfigurationException)
            {
                throw;
            }
            catch (Exception exception)
            {
                throw new GenUIConfigurationException("Ошибка при получении спсика конфигураций DOD", exception);
            }
            
            return result;
        }
    }
}
