/* Stand-in for Windows' wininet.dll, which these machines lack: InternetGetConnectedState
 * answers connected through a LAN. Build: gcc -shared -fPIC -o libwininet.so wininet.c */
int InternetGetConnectedState(int *description, int reserved)
{
    (void)reserved;
    *description = 0x02; /* INTERNET_CONNECTION_LAN */
    return 1;
}
