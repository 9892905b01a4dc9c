/* Stand-in for the native ANO1.dll: nothing in the program calls it; it is installed so that
 * the application signature (OTraitement.CalcCtlVersion) finds it. */
int ANO1_stand_in;
