sc create "[serviceName]" start= auto binPath= "[fileLocation]" 
ping -n 2 127.0.0.1  1>NUL