sc delete "[serviceName]"
ping -n 2 127.0.0.1  1>NUL