/* Stand-in for the native magic.dll that traitement/OAnonymisation.cs imports: fabanohosp
 * turns the key (secu number, birth date, sex) into a one-way, deterministic pseudonym,
 * the SHA-256 of the key in upper-case hexadecimal, sets its length and a return code of 0. */
#include <stdio.h>
#include <string.h>
#include <openssl/sha.h>

void fabanohosp(const char *vidhosp, char *anohosp, int *nbCar, int *codeRetour)
{
	unsigned char digest[SHA256_DIGEST_LENGTH];
	int i;
	SHA256((const unsigned char *)vidhosp, strlen(vidhosp), digest);
	for (i = 0; i < SHA256_DIGEST_LENGTH; i++)
		sprintf(anohosp + 2 * i, "%02X", digest[i]);
	*nbCar = 2 * SHA256_DIGEST_LENGTH;
	*codeRetour = 0;
}
