/* Stand-in for the native lecletc.dll that traitement/OControl.cs imports: leclc checks each
 * record of the invoice file against the record formats of commun/facture (type letter and line
 * length of the 2008 layout; the 59-character header passes), writes the records it keeps to
 * dir + rsfa.$$$, each behind the one-letter result code, and the faults to dir + fact.err. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static char *unix_path(const char *dir, const char *name)
{
	char *s = malloc(strlen(dir) + strlen(name) + 1), *c;
	strcpy(s, dir);
	strcat(s, name);
	for (c = s; *c; c++) if (*c == '\\') *c = '/';
	return s;
}

/* Record lengths of ORSFType2008; 0 for an unknown type letter. */
static int record_length(char type)
{
	switch (type) {
	case 'A': case 'a': return 136;
	case 'B': case 'b': return 110;
	case 'C': case 'c': return 110;
	case 'I': case 'i': return 64;
	case 'M': case 'm': return 104;
	case 'P': case 'p': return 99;
	case 'H': case 'h': return 80;
	}
	return 0;
}

int leclc(const char *rep, const char *ficfacture, const char *ficfacttemp, const char *letter)
{
	char line[8192], *in = unix_path(ficfacture, ""), *out = unix_path(rep, "rsfa.$$$"),
		*err = unix_path(rep, "fact.err");
	FILE *fin = fopen(in, "r"), *fout = fopen(out, "w"), *ferr = fopen(err, "w");
	int n = 0, rc = (fin && fout && ferr) ? 0 : 1;
	(void)ficfacttemp;
	while (rc == 0 && fgets(line, sizeof line, fin)) {
		size_t len = strcspn(line, "\r\n");
		char *rec = line;
		int expected;
		line[len] = 0;
		n++;
		if (n == 1 && strncmp(rec, "\xEF\xBB\xBF", 3) == 0) { /* byte order mark of the work file */
			rec += 3;
			len -= 3;
		}
		expected = record_length(rec[0]);
		if (len == 0) continue;
		if (len == 59 || (expected && (int)len == expected))
			fprintf(fout, "%s%s\n", letter, rec);
		else if (!expected)
			fprintf(ferr, "enregistrement %d [TYPE INCONNU] : %s\n", n, rec);
		else
			fprintf(ferr, "enregistrement %d [LONGUEUR INCORRECTE : %d car. trouves, %d attendus] : %s\n",
				n, (int)len, expected, rec);
	}
	if (fin) fclose(fin);
	if (fout) fclose(fout);
	if (ferr) fclose(ferr);
	free(in); free(out); free(err);
	return rc;
}
