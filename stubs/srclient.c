/* Stand-in for Windows' srclient.dll (System Restore), which these machines lack.
 * SRSetRestorePointW writes each begin and end of a restore point, with its sequence number,
 * type and description, to a journal (SRCLIENT_JOURNAL, else restore-journal.txt) and answers
 * success; EnableSR turns System Restore on in Mono's registry store.
 * Build: gcc -shared -fPIC -o libsrclient.so srclient.c */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <sys/stat.h>

#pragma pack(push, 1)
typedef struct {
    int32_t dwEventType;
    int32_t dwRestorePtType;
    int64_t llSequenceNumber;
    uint16_t szDescription[256];
} RESTOREPOINTINFOW;

typedef struct {
    int32_t nStatus;
    int64_t llSequenceNumber;
} STATEMGRSTATUS;
#pragma pack(pop)

#define BEGIN_SYSTEM_CHANGE 100

static const char *journal_path(void)
{
    const char *path = getenv("SRCLIENT_JOURNAL");
    return path ? path : "restore-journal.txt";
}

/* The next sequence number is one more than the restore points begun so far. */
static int64_t next_sequence_number(void)
{
    int64_t count = 0;
    char line[1024];
    FILE *journal = fopen(journal_path(), "r");
    if (journal) {
        while (fgets(line, sizeof line, journal))
            if (strncmp(line, "BEGIN", 5) == 0)
                count++;
        fclose(journal);
    }
    return count + 1;
}

int SRSetRestorePointW(RESTOREPOINTINFOW *info, STATEMGRSTATUS *status)
{
    char description[257];
    int i;
    int64_t sequence = info->dwEventType == BEGIN_SYSTEM_CHANGE ? next_sequence_number() : info->llSequenceNumber;
    FILE *journal = fopen(journal_path(), "a");
    for (i = 0; i < 256 && info->szDescription[i]; i++)
        description[i] = info->szDescription[i] < 128 ? (char)info->szDescription[i] : '?';
    description[i] = 0;
    if (!journal) {
        status->nStatus = 5; /* ERROR_ACCESS_DENIED */
        status->llSequenceNumber = 0;
        return 0;
    }
    fprintf(journal, "%s %lld type=%d %s\n", info->dwEventType == BEGIN_SYSTEM_CHANGE ? "BEGIN" : "END",
            (long long)sequence, info->dwRestorePtType, description);
    fclose(journal);
    status->nStatus = 0;
    status->llSequenceNumber = sequence;
    return 1;
}

int EnableSR(const uint16_t *drive)
{
    const char *store = getenv("MONO_REGISTRY_PATH");
    const char *parts[] = { "LocalMachine", "software", "microsoft", "windows nt", "currentversion", "systemrestore" };
    char path[4096];
    FILE *values;
    size_t i;
    (void)drive;
    snprintf(path, sizeof path, "%s", store ? store : "/etc/mono/registry");
    for (i = 0; i < sizeof parts / sizeof parts[0]; i++) {
        strncat(path, "/", sizeof path - strlen(path) - 1);
        strncat(path, parts[i], sizeof path - strlen(path) - 1);
        mkdir(path, 0755);
    }
    strncat(path, "/values.xml", sizeof path - strlen(path) - 1);
    values = fopen(path, "w");
    if (!values)
        return 5; /* ERROR_ACCESS_DENIED */
    fputs("<values>\n<value name=\"RPSessionInterval\"\ntype=\"int\">1</value>\n</values>\n", values);
    fclose(values);
    return 0;
}
