/* Plain stand-in for eLink.dll, the purchase and licence engine that FenroTixManager calls.
 * It is installed, every purchase stays unpaid, and every validation or manual activation is
 * refused: nothing here lets a serial or key pass. The update check only says it was asked,
 * and the Buy Now image is a blank placeholder bitmap. */
#include <stdint.h>
#include <stdio.h>
#include <string.h>

int eSellerInstall(void)
{
	return 1;
}

int eSellerPurchase(const char *webstoreRefNum, const char *skuID, const char *previewCertificate,
	void **serialNumber)
{
	*serialNumber = 0;
	return 0;
}

int eSellerValidate(const char *publisherID, const char *activationSetID, const char *serialNumber)
{
	return 0;
}

int eSellerManualActivate(const char *publisherID, const char *activationSetID,
	const char *serialNumber, const char *titlePreface)
{
	return 0;
}

void eSellerCheckForUpdate(const char *webstoreRefNum, const char *skuID, const char *previewCertificate)
{
	fprintf(stderr, "eLink stand-in: update check asked for %s %s\n",
		webstoreRefNum ? webstoreRefNum : "", skuID ? skuID : "");
}

/* A 24-bit Windows bitmap of one light grey; with a null buffer only its size is returned. */
enum { WIDTH = 120, HEIGHT = 60, PIXELS = WIDTH * HEIGHT * 3, SIZE = 54 + PIXELS };

int LoadBuyNowImage(uint8_t *buffer, int bufferLength)
{
	if (buffer == 0)
		return SIZE;
	if (bufferLength < SIZE)
		return 0;
	uint32_t header[13] = { SIZE, 0, 54, 40, WIDTH, HEIGHT, 1 | (24 << 16), 0, PIXELS, 2835, 2835, 0, 0 };
	buffer[0] = 'B';
	buffer[1] = 'M';
	memcpy(buffer + 2, header, sizeof header);
	memset(buffer + 54, 0xE0, PIXELS);
	return SIZE;
}
