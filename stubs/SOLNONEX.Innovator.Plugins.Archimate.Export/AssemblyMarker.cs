// Stand-in placeholder: grows with the host API that the plug-ins use.
