/*
 * Stand-in for the GSM module and its SIM (gsmsdk.dll, and dl_bsp_api.dll for the power calls),
 * a device that this machine lacks. It has no radio: it keeps the module's and the SIM's state and
 * computes every answer from the files of the folder named by GSM_MODEM_DIR, read anew on each
 * call (pin, puk, sms, ring, line, rssi, hang; see README.md). What the device would do to the
 * outside world is printed as one line on stderr. Text handed back is UTF-16.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

enum { Ok, Error, ErrorCME, ErrorCMS, ComAPI, Timeout, NotReady, OpeningComPort, GsmNotSupported, Unexpected, Sms2Big };
enum { Undefined, Ready, SimPin, SimPuk };
enum { Waiting, Connected, Busy, NoDialtone, NoCarrier };
enum { NoCall, Dialling, Outgoing, Ringing, Answered };

#define MAXSMS 256
#define FIELD 1024

typedef struct { int id; char state[16], date[FIELD], time[FIELD], number[FIELD], text[FIELD]; } Sms;

static const char *states[] = { "UNREAD", "READ", "UNSENT", "SENT" };
static int port_open, pin_entered, wrong_pins, call;
static int list_ids[MAXSMS], list_count;
static uint16_t last_error[256], caller[256];
static Sms sms[MAXSMS];

static const char *path(const char *name)
{
	static char buf[4096];
	const char *dir = getenv("GSM_MODEM_DIR");
	snprintf(buf, sizeof buf, "%s/%s", dir && *dir ? dir : ".", name);
	return buf;
}

static int exists(const char *name)
{
	FILE *f = fopen(path(name), "r");
	if (f)
		fclose(f);
	return f != NULL;
}

/* The file's first line without its line end; 0 when the file is absent. */
static int read_line(const char *name, char *buf, int size)
{
	FILE *f = fopen(path(name), "r");
	if (!f)
		return 0;
	if (!fgets(buf, size, f))
		*buf = 0;
	fclose(f);
	buf[strcspn(buf, "\r\n")] = 0;
	return 1;
}

/* UTF-8 to UTF-16 with a terminating 0, at most size units in all. */
static void to_utf16(const char *s, uint16_t *out, int size)
{
	const unsigned char *p = (const unsigned char *)s;
	int n = 0;
	while (*p && n < size - 2) {
		uint32_t c = *p++;
		int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
		if (more)
			c &= 0x3F >> more;
		for (; more && (*p & 0xC0) == 0x80; more--)
			c = c << 6 | (*p++ & 0x3F);
		if (c >= 0x10000) {
			c -= 0x10000;
			out[n++] = 0xD800 | c >> 10;
			c = 0xDC00 | (c & 0x3FF);
		}
		out[n++] = (uint16_t)c;
	}
	out[n] = 0;
}

static int fail(int code, const char *message)
{
	to_utf16(message, last_error, 256);
	return code;
}

/* Every call but Close starts here: a hung module answers nothing, and most calls need the port. */
static int check(int needs_port)
{
	if (exists("hang"))
		return fail(NotReady, "Module not responding");
	if (needs_port && !port_open)
		return fail(ComAPI, "COM port not open");
	return Ok;
}

static int load_sms(void)
{
	char line[5 * FIELD + 64];
	int n = 0;
	FILE *f = fopen(path("sms"), "r");
	if (!f)
		return 0;
	while (n < MAXSMS && fgets(line, sizeof line, f)) {
		line[strcspn(line, "\r\n")] = 0;
		char *field[6] = { line };
		int i;
		for (i = 1; i < 6 && (field[i] = strchr(field[i - 1], '\t')); i++)
			*field[i]++ = 0;
		if (i < 6)
			continue;
		sms[n].id = atoi(field[0]);
		snprintf(sms[n].state, sizeof sms[n].state, "%s", field[1]);
		snprintf(sms[n].date, FIELD, "%s", field[2]);
		snprintf(sms[n].time, FIELD, "%s", field[3]);
		snprintf(sms[n].number, FIELD, "%s", field[4]);
		snprintf(sms[n].text, FIELD, "%s", field[5]);
		n++;
	}
	fclose(f);
	return n;
}

static void save_sms(int n)
{
	FILE *f = fopen(path("sms"), "w");
	for (int i = 0; f && i < n; i++)
		fprintf(f, "%d\t%s\t%s\t%s\t%s\t%s\n", sms[i].id, sms[i].state, sms[i].date, sms[i].time, sms[i].number, sms[i].text);
	if (f)
		fclose(f);
}

/* The message at idx of the current list, or 0 when there is none. */
static Sms *find_sms(int idx, int *count)
{
	if (check(1) || idx < 0 || idx >= list_count)
		return NULL;
	*count = load_sms();
	for (int i = 0; i < *count; i++)
		if (sms[i].id == list_ids[idx])
			return &sms[i];
	return NULL;
}

static int copy_field(int idx, uint16_t *buf, int which)
{
	int n;
	Sms *m = find_sms(idx, &n);
	if (!m)
		return 0;
	to_utf16(which == 0 ? m->date : which == 1 ? m->time : which == 2 ? m->number : m->text, buf, 255);
	return 1;
}

static int auth_status(void)
{
	if (wrong_pins >= 3)
		return SimPuk;
	return exists("pin") && !pin_entered ? SimPin : Ready;
}

int DLGSM_Open(void)
{
	if (check(0))
		return NotReady;
	if (port_open)
		return fail(OpeningComPort, "COM port already open");
	port_open = 1;
	fprintf(stderr, "gsmsdk: open port\n");
	return Ok;
}

int DLGSM_Close(void)
{
	if (port_open)
		fprintf(stderr, "gsmsdk: close port\n");
	port_open = 0;
	return Ok;
}

int DLGSM_IsInitialized(void)
{
	return !check(1);
}

int DLGSM_GetAuthStatus(int *status)
{
	int err = check(1);
	if (!err)
		*status = auth_status();
	return err;
}

int DLGSM_EnterPIN(const char *pin)
{
	char right[64];
	int err = check(1);
	if (err)
		return err;
	if (wrong_pins >= 3)
		return fail(ErrorCME, "SIM PUK required");
	if (read_line("pin", right, sizeof right) && strcmp(pin, right)) {
		wrong_pins++;
		return fail(ErrorCME, wrong_pins >= 3 ? "Incorrect PIN - SIM blocked" : "Incorrect PIN");
	}
	pin_entered = 1;
	wrong_pins = 0;
	return Ok;
}

int DLGSM_EnterPUK(const char *puk, const char *new_pin)
{
	char right[64];
	int err = check(1);
	if (err)
		return err;
	if (!read_line("puk", right, sizeof right) || strcmp(puk, right))
		return fail(ErrorCME, "Incorrect PUK");
	FILE *f = fopen(path("pin"), "w");
	if (f) {
		fprintf(f, "%s\n", new_pin);
		fclose(f);
	}
	pin_entered = 1;
	wrong_pins = 0;
	return Ok;
}

int DLGSM_Initialize(void)
{
	int err = check(1);
	if (err)
		return err;
	return auth_status() == Ready ? Ok : fail(ErrorCME, "SIM PIN required");
}

int DLGSM_GetRSSI(int *rssi)
{
	char buf[32];
	int err = check(1);
	if (!err)
		*rssi = read_line("rssi", buf, sizeof buf) ? atoi(buf) : 99;
	return err;
}

int DLGSM_DialNumber(const char *number)
{
	int err = check(1);
	if (err)
		return err;
	if (!*number)
		return fail(Error, "No phone number");
	call = Dialling;
	fprintf(stderr, "gsmsdk: dial %s\n", number);
	return Ok;
}

int DLGSM_CheckForConnection(int *state)
{
	char line[64];
	int err = check(1);
	if (err)
		return err;
	*state = Waiting;
	if (read_line("line", line, sizeof line)) {
		if (!strcmp(line, "OK"))
			*state = Connected;
		else if (!strcmp(line, "BUSY"))
			*state = Busy;
		else if (!strcmp(line, "NO CARRIER"))
			*state = NoCarrier;
		else if (!strcmp(line, "NO DIALTONE"))
			*state = NoDialtone;
	}
	if (*state != Waiting)
		call = *state == Connected ? Outgoing : NoCall;
	return Ok;
}

int DLGSM_CancelDialling(void)
{
	int err = check(1);
	if (err)
		return err;
	call = NoCall;
	fprintf(stderr, "gsmsdk: cancel dialling\n");
	return Ok;
}

int DLGSM_IsRinging(uint16_t **number)
{
	char buf[256];
	*number = caller;
	if (check(1))
		return 0;
	if (!read_line("ring", buf, sizeof buf)) {
		if (call == Ringing || call == Answered)
			call = NoCall;
		return 0;
	}
	if (call == NoCall)
		call = Ringing;
	to_utf16(buf, caller, 256);
	return call == Ringing;
}

int DLGSM_Answer(void)
{
	int err = check(1);
	if (err)
		return err;
	if (!exists("ring") || (call != Ringing && call != NoCall))
		return fail(Error, "No incoming call");
	call = Answered;
	fprintf(stderr, "gsmsdk: answer\n");
	return Ok;
}

int DLGSM_NoCarrier(void)
{
	if (check(1))
		return 0;
	if (call == Answered && !exists("ring"))
		call = NoCall;
	return call != Answered && call != Outgoing;
}

int DLGSM_HangUp(void)
{
	int err = check(1);
	if (err)
		return err;
	if (call == Ringing || call == Answered)
		remove(path("ring"));
	call = NoCall;
	fprintf(stderr, "gsmsdk: hang up\n");
	return Ok;
}

uint16_t *DLGSM_GetLastErrorMessage(void)
{
	return last_error;
}

int DLGSM_GetSMSCount(int type, int *count)
{
	int err = check(1);
	if (err)
		return err;
	int n = load_sms();
	list_count = 0;
	for (int i = 0; i < n; i++)
		if (type >= 0 && type < 4 && !strcmp(sms[i].state, states[type]))
			list_ids[list_count++] = sms[i].id;
	*count = list_count;
	return Ok;
}

int DLGSM_GetSMSDate(int idx, uint16_t *buf) { return copy_field(idx, buf, 0); }
int DLGSM_GetSMSTime(int idx, uint16_t *buf) { return copy_field(idx, buf, 1); }
int DLGSM_GetSMSNumber(int idx, uint16_t *buf) { return copy_field(idx, buf, 2); }

int DLGSM_ReadSMS(int idx, uint16_t *buf)
{
	int n;
	Sms *m = find_sms(idx, &n);
	if (!m)
		return 0;
	to_utf16(m->text, buf, 255);
	if (!strcmp(m->state, "UNREAD")) {
		strcpy(m->state, "READ");
		save_sms(n);
	}
	return 1;
}

int DLGSM_GetSMSID(int idx, int *id)
{
	int n;
	Sms *m = find_sms(idx, &n);
	if (m)
		*id = m->id;
	return m != NULL;
}

int DLGSM_DeleteSMS(int idx)
{
	int n;
	Sms *m = find_sms(idx, &n);
	if (!m)
		return 0;
	fprintf(stderr, "gsmsdk: delete SMS %d\n", m->id);
	memmove(m, m + 1, (char *)&sms[n] - (char *)(m + 1));
	save_sms(n - 1);
	memmove(&list_ids[idx], &list_ids[idx + 1], (list_count - idx - 1) * sizeof(int));
	list_count--;
	return 1;
}

int DLGSM_SendSMS(const char *number, const char *text)
{
	int err = check(1), chars = 0, id = 0;
	if (err)
		return err;
	if (!*number)
		return fail(ErrorCMS, "Invalid phone number");
	for (const char *p = text; *p; p++)
		chars += (*p & 0xC0) != 0x80;
	if (chars > 160)
		return fail(Sms2Big, "Message too long");
	int n = load_sms();
	for (int i = 0; i < n; i++)
		if (sms[i].id > id)
			id = sms[i].id;
	time_t now = time(NULL);
	char date[16], clock[16], line[FIELD];
	strftime(date, sizeof date, "%d.%m.%Y", localtime(&now));
	strftime(clock, sizeof clock, "%H:%M", localtime(&now));
	snprintf(line, sizeof line, "%s", text);
	for (char *p = line; *p; p++)
		if (*p == '\t' || *p == '\r' || *p == '\n')
			*p = ' ';
	FILE *f = fopen(path("sms"), "a");
	if (f) {
		fprintf(f, "%d\tSENT\t%s\t%s\t%s\t%s\n", id + 1, date, clock, number, line);
		fclose(f);
	}
	fprintf(stderr, "gsmsdk: send SMS to %s: %s\n", number, line);
	return Ok;
}

void StopGsm(void)
{
	port_open = pin_entered = 0;
	call = NoCall;
	remove(path("hang"));
	fprintf(stderr, "gsmsdk: power off\n");
}

void StartGsm(void)
{
	fprintf(stderr, "gsmsdk: power on\n");
}
