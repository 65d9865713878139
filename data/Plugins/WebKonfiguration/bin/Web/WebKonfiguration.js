// Web konfiguration: webserverens URL og mappe står i datamartens flag WebKonfigurationURL og WebKonfigurationPrefix.
