/* Stand-in for the native ZipLib64.dll that commun/ZipLib64.cs imports: ZipFolder zips the
 * files of a folder into a zip file, split into volumes of VolumeSize bytes when larger,
 * by handing the work to Debian's zip. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <sys/stat.h>
#include <sys/wait.h>

static char *unix_path(const char *p)
{
	char *s = strdup(p), *c;
	for (c = s; *c; c++) if (*c == '\\') *c = '/';
	return s;
}

void ZipFolder(const char *folder, const char *zipfile, int volumeSize)
{
	char *dir = unix_path(folder), *rel = unix_path(zipfile), size[32], zip[4096] = "";
	pid_t pid;
	struct stat st;
	if (rel[0] != '/' && getcwd(zip, sizeof zip - 1)) strcat(zip, "/");
	strncat(zip, rel, sizeof zip - strlen(zip) - 1);
	snprintf(size, sizeof size, "%dk", volumeSize / 1024);
	unlink(zip); /* zip cannot update a split archive: an existing one is replaced */
	/* zip splits only when the archive is larger than the volume size. */
	if ((pid = fork()) == 0) {
		if (chdir(dir) != 0) _exit(1);
		execlp("zip", "zip", "-q", "-r", "-s", size, zip, ".", (char *)NULL);
		_exit(127);
	}
	if (pid > 0) waitpid(pid, NULL, 0);
	if (stat(zip, &st) != 0) fprintf(stderr, "ZipFolder: %s not created\n", zip);
	free(dir);
	free(rel);
}
