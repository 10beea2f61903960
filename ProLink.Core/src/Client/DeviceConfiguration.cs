/*
 * Looks up named definitions in five sections of the inherited configuration: groups, widgets,
 * alert groups, MC alert groups and status groups. Each getter fetches its section by a fixed key,
 * asks that section for the element by name and casts it with as. A missing section, a missing
 * element or an element of another type therefore yields null rather than an exception.
 */
using System;
using ProLink.Core.Configuration;
using Section = ProLink.Core.Configuration.Section;

namespace ProLink.Core.Client {
    public class DeviceConfiguration : Configuration.Configuration {
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        
        /// <summary>
        /// Section keys passed to GetSection; each getter depends on its key matching the section's
        /// name in the configuration.
        /// </summary>
        private static readonly string GroupSectionName = "groupSection";
        private static readonly string WIDGET_SECTION = "widgetSection";
        private readonly string ALERT_SECTION = "alertSection";
        private readonly string MC_ALERT_SECTION = "mcAlertSection";
        private readonly string STATUS_SECTION = "statusSection";

        public GroupDefinition GetGroupDefinition(string name) {
            Section groupSection = GetSection(GroupSectionName);
            if (groupSection != null) {
                var groupDefinition = groupSection.GetElement(name);
                if (groupDefinition != null)
                    return groupDefinition as GroupDefinition;
            }

            return null;
        }

        /// <summary>
        /// Unlike the other getters, any exception thrown by GetElement here is logged with the
        /// widget name and swallowed, so the caller still gets null.
        /// </summary>
        public WidgetDefinition GetWidgetDefinition(string name) {
            Section widgetSection = GetSection(WIDGET_SECTION);
            WidgetDefinition widgetDefinition = null;
            try {
                if (widgetSection != null) {
                    widgetDefinition = widgetSection.GetElement(name) as WidgetDefinition;
                }
            } catch (Exception ex) {
                log.Error("Error while loading the widget " + name, ex);
            }

            return widgetDefinition;
        }

        public AlertGroupDefinition GetAlertGroup(string name) {
            Section alertGroupSection = GetSection(ALERT_SECTION);
            if (alertGroupSection != null) {
                return alertGroupSection.GetElement(name) as AlertGroupDefinition;
            }
            return null;
        }

        public MCAlertGroupDefinition GetMCAlertGroup(string name) {
            Section alertGroupSection = GetSection(MC_ALERT_SECTION);
            if (alertGroupSection != null) {
                return alertGroupSection.GetElement(name) as MCAlertGroupDefinition;
            }
            return null;
        }

        public StatusGroupDefinition GetStatusGroup(string name)
        {
            Section statusGroupSection = GetSection(STATUS_SECTION);
            if (statusGroupSection != null)
            {
                return statusGroupSection.GetElement(name) as StatusGroupDefinition;
            }
            return null;
        }

    }

}
